/*
 * Periodically plays anims[3] once while showing the splash for one second, then queues a random
 * clip from anims[0] to anims[2]. Because of the anims[3] lookup, anims needs at least four
 * entries.
 */
using UnityEngine;

public class menuCharacter : MonoBehaviour
{
    public AnimationClip[] anims;

    private Animation anim;

    public GameObject splash;

    // Use this for initialization
    void Start()
    {
        anim = GetComponent<Animation>();
        anims[3].wrapMode = WrapMode.Once;
        // With integer ranges, the first call comes after 1–3 s and later calls come every 3–6 s.
        InvokeRepeating("doSomthing", Random.Range(1, 4), Random.Range(3, 7));
    }

    // Update is called once per frame
    void Update()
    {

    }

    void doSomthing()
    {
        anim.Play(anims[3].name);
        splash.SetActive(true);
        Invoke("endSplash", 1);
        anim.PlayQueued(anims[Random.Range(0, 3)].name);
    }

    void endSplash()
    {
        splash.SetActive(false);
    }
}
