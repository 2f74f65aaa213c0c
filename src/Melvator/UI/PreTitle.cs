/*
 * Opens the Farm scene as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvator.UI
{

    public class PreTitle : MonoBehaviour
    {
        // Use this for initialization
        internal void Start()
        {
            SceneManager.LoadScene("Farm");
        }
    }
}
