using Mirror;
using UnityEngine;

public class MyNetworkManager : NetworkManager
{
}
