/*
 * When the player enters this trigger during play, spawns a splash at the player's x and tells
 * GameManager through plantschbecken.
 */
using UnityEngine;

public class waterTrigger : MonoBehaviour
{
    private GameManager gameManager;

    public GameObject splash;

    // Use this for initialization
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {
        // Ignores the player outside play, so no splash or callback happens then.
        if (other.gameObject.tag == "Player" && gameManager.play)
        {
            Instantiate(splash, new Vector3(other.transform.position.x, -5, -1), Quaternion.identity);
            gameManager.plantschbecken();
        }
    }
}
