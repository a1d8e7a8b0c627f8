/*
 * Scrolls the credits text upward and sends the player back to the main scene, either from the
 * back button or, on Android, from the Escape key. Awake first caches the panel's children by
 * index, then wires the button, so Update relies on the cached content transform being set before
 * the first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIControl_Credits : MonoBehaviour
{
    /// <summary>
    /// The child order is fixed: index 1 must be the scroll view and index 2 the back button.
    /// </summary>
    public GameObject creditsPanel;
    private Transform creditsTransform;
    private RectTransform creditsRectTransform;
    private Button backButton;
    private GameObject scrollView;
    private Vector3 direction = new Vector3(0, 1, 0);

    private GameManager gameManager;

    private void Awake()
    {
        gameManager = GameManager.Instance;

        CreditsPanelSetup();
        EventSetup();
    }

    private void Update()
    {
        // Scrolling stops once the content's anchored y reaches 992.9, so the text halts instead
        // of drifting off forever.
        if (creditsRectTransform.anchoredPosition.y < 992.9f)
        {
            // Moves 0.2 world units per second upward, independent of frame rate.
            creditsTransform.Translate(direction * 0.2f * Time.deltaTime, Space.World);
        }

        // Android's back key maps to Escape and behaves like the back button, without its click
        // sound.
        if(Application.platform == RuntimePlatform.Android &&
            Input.GetKeyDown(KeyCode.Escape))
        {
            gameManager.stageMode = GameManager.StageMode.start;
            gameManager.LoadingScene(Constants.MAIN_SCENE);
        }
    }

    private void CreditsPanelSetup()
    {
        scrollView = creditsPanel.transform.GetChild(1).gameObject;
        backButton = creditsPanel.transform.GetChild(2).GetComponent<Button>();

        creditsTransform = scrollView.transform.GetChild(0);
        creditsRectTransform = creditsTransform.GetComponent<RectTransform>();
    }

    private void EventSetup()
    {
        // Clearing first keeps a single runtime listener, so one click loads the scene only once.
        backButton.onClick.RemoveAllListeners();
        backButton.onClick.AddListener(() => {
            gameManager.stageMode = GameManager.StageMode.start;
            SoundManager.Instance.ButtonSound();
            gameManager.LoadingScene(Constants.MAIN_SCENE);
        });
    }
}
