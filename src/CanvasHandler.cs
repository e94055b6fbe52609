/*
 * Shows one of three canvas objects and hides the others, starting with the gameplay canvas.
 */
using UnityEngine;

public class CanvasHandler : MonoBehaviour
{
    public enum CanvasType
    {
        Gameplay=0,
        Spectator=1,
        GameOver=2
    }

    public GameObject gameplayCanvas;
    public GameObject spectatorCanvas;
    public GameObject gameoverCanvas;

    // Start is called before the first frame update
    void Start()
    {
        SetCanvasAsActive(CanvasType.Gameplay);
    }

    public void SetCanvasAsActive(CanvasType type)
    {
        GameObject objectToSetActive = GetCanvasObjectFromType(type);
        
        // Each canvas is compared by reference with the chosen one. If two fields hold the same
        // object, the last SetActive call decides its state.
        gameplayCanvas.SetActive(objectToSetActive == gameplayCanvas);
        spectatorCanvas.SetActive(objectToSetActive == spectatorCanvas);
        gameoverCanvas.SetActive(objectToSetActive == gameoverCanvas);
    }

    private GameObject GetCanvasObjectFromType(CanvasType type)
    {
        switch(type)
        {
            case CanvasType.Spectator:
                return spectatorCanvas;
            case CanvasType.GameOver:
                return gameoverCanvas;
            // Any value outside the enum, such as a cast integer, falls through to the gameplay
            // canvas.
            default:
            case CanvasType.Gameplay:
                return gameplayCanvas;
        }
    }
}
