using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Both Start and Update are empty, so this component does nothing.
/// </summary>
public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
