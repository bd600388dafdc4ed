using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The match screen: the players' names and scores by ship (ship 0 is this peer's own player),
/// the clock, the match status, messages, bad network notes, and at the end the result with the
/// finish button. The Texts and the button are set in the inspector.
/// </summary>
public class UIController : MonoBehaviour
{
    public Text[] playerNameTexts;      // by shipID
    public Text[] scoreTexts;           // by shipID
    public Text clockText;
    public Text statusText;
    public Text messageText;
    public Text networkText;
    public GameObject finishButton;     // Button + EndOfMatchFinishButton, shown at the end only

    int shownClockSeconds = -1;
    float networkInfoTimer;

    /// <summary>
    /// The finish button stays hidden until the end, so its own Start runs when it is shown.
    /// </summary>
    void Awake()
    {
        finishButton.SetActive(false);
    }

    void Update()
    {
        // A bad network note goes away after a while.
        if (networkInfoTimer > 0f)
        {
            networkInfoTimer -= Time.deltaTime;
            if (networkInfoTimer <= 0f)
            {
                networkText.text = "";
            }
        }
    }

    public void UpdatePlayerName(int shipID, string name)
    {
        playerNameTexts[shipID].text = name;
    }

    public void UpdateMessage(string text)
    {
        messageText.text = text;
    }

    /// <summary>
    /// A unit event arrived secondsLate after its match time. Only a delay above
    /// NETWORK_LATENCY_MAX_ALLOWED is shown, for MATCH_STATUS_LABEL_DURATION.
    /// </summary>
    public void ShowBadNetworkInfo(float secondsLate)
    {
        if (secondsLate <= GameConstants.NETWORK_LATENCY_MAX_ALLOWED)
        {
            return;
        }

        networkText.text = "Bad network: " + secondsLate.ToString("N1") + "s late";
        networkInfoTimer = GameConstants.MATCH_STATUS_LABEL_DURATION;
    }

    /// <summary>
    /// Shows the time left as m:ss, rounded up to whole seconds; the text changes only when the
    /// shown second does.
    /// </summary>
    public void UpdateClock(float secondsLeft)
    {
        int seconds = Mathf.CeilToInt(Mathf.Max(0f, secondsLeft));
        if (seconds == shownClockSeconds)
        {
            return;
        }

        shownClockSeconds = seconds;
        clockText.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
    }

    public void UpdateScore(int shipID, int score)
    {
        scoreTexts[shipID].text = score.ToString();
    }

    public void UpdateMatchStatus(string text)
    {
        statusText.text = text;
    }

    public void ShowEndOfMatch(string result, bool showFinishButton)
    {
        statusText.text = result;
        finishButton.SetActive(showFinishButton);
    }

    /// <summary>
    /// Before a match: no score, the full clock, waiting for players. The names are the seated
    /// players' own.
    /// </summary>
    public void ResetMatchDisplay()
    {
        for (int i = 0; i < scoreTexts.Length; i++)
        {
            scoreTexts[i].text = "0";
        }
        UpdateClock(GameConstants.MATCH_REGULATION_DURATION);
        statusText.text = "Waiting for players";
        messageText.text = "";
        networkText.text = "";
        networkInfoTimer = 0f;
        finishButton.SetActive(false);
    }
}
