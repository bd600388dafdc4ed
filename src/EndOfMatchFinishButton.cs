/*
 * Loads the DeckSelection scene when this object's Button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndOfMatchFinishButton : MonoBehaviour
{
    void Start()
    {
		GetComponent<Button>().onClick.AddListener(() =>
		{
			SceneManager.LoadScene("DeckSelection");
		});
	}
}
