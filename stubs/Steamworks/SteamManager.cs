// Stand-in for the Steamworks.NET sample's SteamManager: the Steam client is absent here.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
