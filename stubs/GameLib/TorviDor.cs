// Stand-in for the hot-update game library (the rest of the game, not part of this project): only the
// type that Main attaches once the library is loaded. It logs that it started.
using UnityEngine;

namespace Assets.Script
{
    public class TorviDor : MonoBehaviour
    {
        void Start()
        {
            Debug.Log("TorviDor started");
        }
    }
}
