using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SC_HUD : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Gets my current.
    /// </summary>
    /// <value>My current.</value>
    public static SC_HUD Current
    {
        get
        {
            return current;
        }
    }
    #endregion

    #region Variable

    #region Private Variable
    private static SC_HUD current;
    #endregion

    #region Public Variable
    public Text Timer;

    public Text Score;

    public Text BestScore;

    public Text Infected;

    public Image HP;
    public Image Endurance;

    public GameObject Lose;

    public GameObject Win;
    public Text WinScore;
    public Text WinBestScore;

    public GameObject Pause;

    public Image CDUltime;
    #endregion

    #endregion

    #region Built-in Functions
    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        // Current is set in Start, so SC_Chara.Ultime must not run before this HUD has started.
        current = this;
        BestScore.text = SC_Manager.Current.BestScore.ToString();
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        HUDManager();
    }

    #endregion

    #region Custom Functions

    public void HUDManager()
    {
        Timer.text = SC_Manager.Current.Timer.ToString("00");
        Score.text = SC_Manager.Current.Score.ToString();
        Infected.text = SC_Manager.Current.SickPeople.Count.ToString();
        HP.fillAmount = (float)SC_Chara.Current.Live / SC_Chara.Current.LiveMax;
        // Only the upper half of the bar reflects endurance: empty shows 0.5 and full shows 1.0.
        Endurance.fillAmount = ((SC_Chara.Current.Endurance / SC_Chara.Current.EnduranceMax) * 0.5f) + 0.5f;
    }

    /// <summary>
    /// Fills the image from 0 to 1 over cd seconds; with cd 4 and 60 frames per second that takes
    /// about 240 frames.
    /// </summary>
    public IEnumerator CD(Image img, float cd)
    {
        img.fillAmount = 0;
        float i = 0;
        do
        {
            // A cd of zero makes the step infinite, so the bar fills in one frame.
            i += Time.deltaTime / cd;
            img.fillAmount = i;
            yield return new WaitForEndOfFrame();

        } while (i < 1);
    }

    #endregion
}
