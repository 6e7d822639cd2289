using UnityEngine;

public class camController : MonoBehaviour
{
    private GameManager gameManager;

    public GameObject player;

    private Vector3 pos;

    // Use this for initialization
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {

        if (gameManager.play)
        {
            // Follows only while the player is less than 4 units above the camera, so the camera
            // follows the fall but does not rise with the jump.
            if(player.transform.position.y-4 < transform.position.y)
            {
                if (transform.position.y > 1f)
                {
                    pos = player.transform.position;
                    pos.x = 0f;
                    pos.y -= 4;
                    pos.z = -10f;
                    transform.position = pos;
                }
            }
            // Keeps the camera at y 1 or above, so it never drops below its start position.
            if (transform.position.y < 1f)
            {
                transform.position = new Vector3(0, 1, -10);
            }
        }
    }
}
