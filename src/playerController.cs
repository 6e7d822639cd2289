/*
 * Shows one of three character models, picked at random, and sends animation requests to whichever
 * one is active. type records the pick, and each public method switches on it and plays that
 * model's clip, named after the state and the animal. PlayMode.StopAll makes the new clip replace
 * any clip that is playing. reset must run before the animation methods, and Start ensures that.
 */
using UnityEngine;

public class playerController : MonoBehaviour
{
    public GameObject cat;
    public GameObject dog;
    public GameObject turtle;

    //0 cat | 1 dog | 2 turtle
    private int type;

    // Use this for initialization
    void Start()
    {
        // Choosing the model here means every new instance starts with a random animal.
        reset();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void jump()
    {
        // A type outside 0 to 2 would match no case and play nothing; reset only assigns 0 to 2.
        switch (type)
        {
            case 0:
                cat.GetComponent<Animation>().Play("Jump Up Cat", PlayMode.StopAll);
                break;
            case 1:
                dog.GetComponent<Animation>().Play("Jump Up Dog", PlayMode.StopAll);
                break;
            case 2:
                turtle.GetComponent<Animation>().Play("Jump Up Turtle", PlayMode.StopAll);
                break;
        }
    }

    public void fall()
    {
        switch (type)
        {
            case 0:
                cat.GetComponent<Animation>().Play("Fall Cat", PlayMode.StopAll);
                break;
            case 1:
                dog.GetComponent<Animation>().Play("Fall Dog", PlayMode.StopAll);
                break;
            case 2:
                turtle.GetComponent<Animation>().Play("Fall Turtle", PlayMode.StopAll);
                break;
        }
    }

    public void idle()
    {
        switch (type)
        {
            case 0:
                cat.GetComponent<Animation>().Play("Idle Cat", PlayMode.StopAll);
                break;
            case 1:
                dog.GetComponent<Animation>().Play("Idle Dog", PlayMode.StopAll);
                break;
            case 2:
                turtle.GetComponent<Animation>().Play("Idle Turtle", PlayMode.StopAll);
                break;
        }
    }

    public void success()
    {
        switch (type)
        {
            case 0:
                cat.GetComponent<Animation>().Play("Success Cat", PlayMode.StopAll);
                break;
            case 1:
                dog.GetComponent<Animation>().Play("Success Dog", PlayMode.StopAll);
                break;
            case 2:
                turtle.GetComponent<Animation>().Play("Success Turtle", PlayMode.StopAll);
                break;
        }
    }

    /// <summary>
    /// Plays the same Success clips as success(), so dying and succeeding show the same animation.
    /// </summary>
    public void die()
    {
        switch (type)
        {
            case 0:
                cat.GetComponent<Animation>().Play("Success Cat", PlayMode.StopAll);
                break;
            case 1:
                dog.GetComponent<Animation>().Play("Success Dog", PlayMode.StopAll);
                break;
            case 2:
                turtle.GetComponent<Animation>().Play("Success Turtle", PlayMode.StopAll);
                break;
        }
    }

    public void reset()
    {
        // Hiding all three first means that after a repeated reset only the newly picked model
        // stays visible.
        cat.SetActive(false);
        dog.SetActive(false);
        turtle.SetActive(false);

        // Integer Random.Range excludes 3, so type is 0, 1 or 2, and exactly one of the checks
        // below activates a model.
        type = Random.Range(0, 3);

        if (type == 0)
        {
            cat.SetActive(true);
        }

        if (type == 1)
        {
            dog.SetActive(true);
        }

        if (type == 2)
        {
            turtle.SetActive(true);
        }
    }
}
