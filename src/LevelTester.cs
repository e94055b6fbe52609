/*
 * Spawns the assigned test player prefab when the scene starts, or only logs a message if none is
 * set.
 */
using UnityEngine;

public class LevelTester : MonoBehaviour
{
    public GameObject testPlayer;

    void Start()
    {        
        if (testPlayer != null)
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial Island")
            {
                Instantiate(testPlayer, new Vector3(72f, 0, 105f), Quaternion.identity);
            }
            else
            {
                Instantiate(testPlayer, new Vector3(0f, 200f, 0), Quaternion.identity);
            }
        else
            Debug.Log("There is no Test Player. Please attach a Test Player prefab to this script.");
    }
}
