/*
 * Destroys the whole root hierarchy holding this button when the button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DestroyCanvasOnButtonClick : MonoBehaviour
{
    void Start()
    {
		GetComponent<Button>().onClick.AddListener
			(()=> { Destroy(transform.root.gameObject);});
    }
}
