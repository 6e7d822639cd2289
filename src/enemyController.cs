/*
 * Moves an enemy back and forth along x between two random bounds at a random per-frame speed,
 * turns its model to face the way it travels, and calls GameManager.die when the player touches it
 * during play. Start picks direction, bounds and speed once, and Update then steps, clamps and
 * turns around. When seitlich is set, the bounds sit on one side, reaching out to x = ±5, instead
 * of anywhere in -5.5..5.5.
 */
using UnityEngine;

public class enemyController : MonoBehaviour
{
    private GameManager gameManager;

    //-1 links | 1 rechts
    private int dir;

    private float speed;

    private float min;
    private float max;

    private bool seitlich;

    // Use this for initialization
    void Start()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();

        // Random.Range with ints excludes the upper bound, so tmp is 0 or 1 and each start
        // direction is equally likely.
        int tmp = Random.Range(0, 2);

        if (tmp == 1)
        {
            dir = -1;
        }
        else
        {
            dir = 1;
        }

        if (dir == -1)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }

        // beSeitlich sets seitlich before Start for the first enemy of each part.
        if (!seitlich)
        {
            //maximale länge betrachtet: 5x5
            min = Random.Range(-5.5f, 5.5f);
            max = Random.Range(-5.5f, 5.5f);

            //vertauschen, falls max kleiner ist
            if (max < min)
            {
                float storage;
                storage = min;
                min = max;
                max = storage;
            }

            //länge anpassen falls zu klein
            while (max - min < 2)
            {
                if (min > -5)
                {
                    min -= 0.5f;
                }
                if (max < 5)
                {
                    max += 0.5f;
                }
            }
        }
        else
        {
            max = 5;
            min = Random.Range(1f, 4f);

            max *= dir;
            min *= dir;

            // On the left side both bounds are mirrored, so swap them to keep min below max.
            if (max < min)
            {
                float storage = min;
                min = max;
                max = storage;
            }
        }

        //speeeeeeeed
        speed = Random.Range(0.01f, 0.05f);
    }

    private void beSeitlich()
    {
        seitlich = true;
        max = 5;
        min = Random.Range(1f, 4f);

        max *= dir;
        min *= dir;
    }

    // Update is called once per frame
    void Update()
    {
        // Speed is in units per frame (0.01 to 0.05), and z is pinned to 0.
        transform.position = new Vector3(transform.position.x + (speed * dir), transform.position.y, 0);

        // Snapping to the bound before turning keeps the enemy from overshooting it by up to one
        // step.
        if (transform.position.x >= max)
        {
            Vector3 tmp = transform.position;
            tmp.x = max;
            transform.position = tmp;

            dir = -1;
            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
        else if (transform.position.x <= min)
        {
            Vector3 tmp = transform.position;
            tmp.x = min;
            transform.position = tmp;

            dir = 1;
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" && gameManager.play)
        {
            gameManager.die();
        }
    }
}
