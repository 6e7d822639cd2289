using UnityEngine;

/// <summary>
/// Has no behaviour; it only declares a GameManager field.
/// </summary>
public class dummyGame : MonoBehaviour
{
    private GameManager gameManager;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
