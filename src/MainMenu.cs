/*
 * Runs a menu that is driven by keyboard or gamepad. Its public methods switch the main menu,
 * credits, start and BELNENEX canvases, the title and the event system on or off. They also select
 * a button, so there is always a focused control to navigate from. Moving between the main menu
 * and the credits goes through Animator triggers instead of toggling canvases directly. Start
 * locks and hides the cursor, so selected buttons are the only way to navigate.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour {

    public GameObject MainmenuCanvas;
    public GameObject CreditsCanvas;
    public GameObject GameTitle;
    public GameObject StartCanvas;
    public GameObject BELNENEXCanvas;
    public Button backCreditsBtn;
    public Button CreditsBtn;
    public Button letsGoBtn;
    public Button playBtn;
    public AudioClip clickSound;
    public Animator theAnimator;
    public GameObject EventSystem;
    
  

    void Start ()
    {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            // This replaces any Animator set in the Inspector with the one on this GameObject, and
            // both trigger methods depend on it being there.
            theAnimator = GetComponent<Animator>();

    }

    public void MainmenuToCredits()
    {
        theAnimator.SetTrigger("MainmenuToCredits");
    }
    public void CreditsToMainmenu()
    {
        theAnimator.SetTrigger("CreditsToMainmenu");
    }

    public void HideMainmenu()
    {
        MainmenuCanvas.SetActive(false);
    }
    public void HideBELNENEX()
    {
        // The event system is re-enabled before playBtn.Select, so the selection is made while UI
        // navigation is active.
        BELNENEXCanvas.SetActive(false);
        MainmenuCanvas.SetActive(true);
        GameTitle.SetActive(true);
        ShowEventSystem();
        playBtn.Select();
    }

    public void HideCredits()
    {
        CreditsCanvas.SetActive(false);
    }

    public void HideGameTitle()
    {
        GameTitle.SetActive(false);
    }

    public void ShowMainmenu()
    {
        MainmenuCanvas.SetActive(true);
    }

    public void ShowCredits()
    {
        CreditsCanvas.SetActive(true);
    }

    public void ShowGameTitle()
    {
         GameTitle.SetActive(true);
    }

    public void SelectCreditsBtn()
    {
       CreditsBtn.Select();
    }

    public void SelectCreditBackBtn()
    {
        backCreditsBtn.Select();
    }

    public void HideEventSystem()
    {
        EventSystem.SetActive(false);
    }

    public void ShowEventSystem()
    {
        EventSystem.SetActive(true);
    }

    public void loadGame(int sceneToLoad)
    {
        // sceneToLoad is a build index, not a scene name.
        SceneManager.LoadScene(sceneToLoad);
    }

    public void ApplicationQuit()
    {
      Application.Quit();
    }

    public void letsGo()
    {
        // Because the cursor is hidden, letsGoBtn is selected so the start canvas opens with a
        // focused control.
        StartCanvas.SetActive(true);
        MainmenuCanvas.SetActive(false);
        letsGoBtn.Select();
    }
    
}
