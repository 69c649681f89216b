using UnityEngine;
using Mirror;

public class GameController : NetworkBehaviour
{
    /// <summary>
    /// Read by no code in this file.
    /// </summary>
    public int killsToWin = 10;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
