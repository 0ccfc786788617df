/*
 * Runs a round. It counts down a timer, spawns Infirmier prefabs at random points on a cooldown,
 * and turns damaged patients and Infirmiers sick while adding their points to Score. Update checks
 * the pause input and the end states every frame, but the timer and spawning only advance in Play.
 * Lose or Win calls Restart, which shows the HUD panels, saves a higher best score on a win, and
 * reloads scene 0 after TimeBeforChangeScene. Other scripts use the static Current, which stays
 * null until this Start has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using UnityEngine.AI;

public class SC_Manager : MonoBehaviour
{
    public enum GameState
    {
        Play,
        Pause,
        Lose,
        Win
    }

    public GameState GStat;

    /// <summary>
    /// While Work is true, the timer running out does not end the round.
    /// </summary>
    public bool Work = true;

    public bool Paused;
    public float StartTime;
    public float Timer;
    public int Score;
    public int BestScore;
    public List<GameObject> SickPeople;

    public Transform[] SpawnInfirmier;
    public float SpawnInfirmierCD;
    public float SpawnInfirmierCDTimer;
    public GameObject Infirmier;
    public Transform InfirmierParent;
    public int NumberOfInfirmierSpawned;
    public float NumberofinfirmierPowerUp;
    public int InfirmierLiveMax;
    public int InfirmierLiveBonus;
    public float TimeBeforChangeScene;
    public static SC_Manager Current { get { return current; } }
    static SC_Manager current;

    private void Start()
    {
        current = this;
        Timer = StartTime;
        // PlayerPrefs.GetInt returns 0 when no best score has been saved yet.
        BestScore = PlayerPrefs.GetInt("BestScore");
    }

    private void Update()
    {
        ManagementGame();
        if (GStat == GameState.Play)
        {
            ManagementTimer();
            ManageInfirmier();
        }
    }

    public void ManagementTimer()
    {
        Timer -= Time.deltaTime;
        // Timer keeps going below zero, and the round is only lost once Work is false at that
        // point.
        if (Timer < 0.0f && Work == false)
        {
            GStat = GameState.Lose;
        }
    }


    public void ManagementGame()
    {
        // Pause flips both GStat and Time.timeScale, so everything driven by deltaTime freezes
        // while the pause screen is shown; once the round is lost or won, Pause does nothing.
        if (Input.GetButtonUp("Pause") && GStat != GameState.Lose && GStat != GameState.Win)
        {
            Paused = !Paused;

            if (Paused)
            {
                GStat = GameState.Pause;
                SC_HUD.Current.Pause.SetActive(true);
                Time.timeScale = 0.0f;
            }
            else
            {
                GStat = GameState.Play;
                SC_HUD.Current.Pause.SetActive(false);
                Time.timeScale = 1.0f;
            }
        }

        // This check runs every frame, so Restart is called on every frame after the round has
        // ended.
        if (GStat == GameState.Lose || GStat == GameState.Win)
        {
            Restart();
        }

    }

    /// <summary>
    /// Every NumberofinfirmierPowerUp spawns, the life added to each spawned Infirmier grows by
    /// InfirmierLiveMax, so later spawns start tougher. SpawnInfirmier must not be empty.
    /// </summary>
    public void ManageInfirmier()
    {
        SpawnInfirmierCDTimer -= Time.deltaTime;

        if (SpawnInfirmierCDTimer < 0.0f)
        {
            // For example, with SpawnInfirmierCD 3 the timer resets to 3 once it goes below zero,
            // giving about one spawn per 3 seconds of scaled time.
            SpawnInfirmierCDTimer = SpawnInfirmierCD;

            NumberOfInfirmierSpawned++;

            // With NumberofinfirmierPowerUp 5 and InfirmierLiveMax 10, the fifth spawn resets the
            // counter and raises the bonus to 10 before spawning, so that fifth Infirmier already
            // gets the extra life.
            if(NumberOfInfirmierSpawned >= NumberofinfirmierPowerUp)
            {
                NumberOfInfirmierSpawned = 0;
                InfirmierLiveBonus += InfirmierLiveMax;
            }

            // The int overload of Random.Range excludes the upper bound, so rnd is always a valid
            // index.
            var rnd = Random.Range(0, SpawnInfirmier.Length);
            Instantiate(Infirmier, SpawnInfirmier[rnd].position, Quaternion.identity, InfirmierParent).GetComponent<SC_Infirmier>().LifeStart += InfirmierLiveBonus;
        }

    }

    public void Restart()
    {
        // The Lose panel is shown for both outcomes, and a win adds the Win panel on top of it.
        SC_HUD.Current.Lose.SetActive(true);

        if (GStat == GameState.Win)
        {
            SC_HUD.Current.Win.SetActive(true);

            // The best score is only compared and saved on a win.
            if(Score > BestScore)
            {
                BestScore = Score;
                PlayerPrefs.SetInt("BestScore", BestScore);
            }

            SC_HUD.Current.WinScore.text = Score.ToString();
            SC_HUD.Current.WinBestScore.text = BestScore.ToString();
        }

        // Invoke finds ChangeScene by name, so renaming that method without changing this string
        // stops the scene from reloading.
        Invoke("ChangeScene", TimeBeforChangeScene);
    }
    public void ChangeScene()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Life is only reduced while it is positive. For example, Life 3 and dmg 5 give -2, which is
    /// then clamped to 0. The IsSick guard means a patient is added to SickPeople, stopped and
    /// scored only once.
    /// </summary>
    public void AddDamageToPatient(SC_Patient patient, int dmg)
    {
        if(patient.Life > 0)
        {
            patient.Life -= dmg;
        }

        if(patient.Life <= 0 && patient.IsSick == false)
        {
            SickPeople.Add(patient.gameObject);

            patient.Life = 0;

            patient.agent.speed = 0.0f;

            patient.IsSick = true;
            Score += patient.Points;
        }

    }

    /// <summary>
    /// This follows the same rules as AddDamageToPatient, but scores with the Infirmier's Point
    /// field.
    /// </summary>
    public void AddDamageToInfirmier(SC_Infirmier infirmier, int dmg)
    {
        if (infirmier.Life > 0)
        {
            infirmier.Life -= dmg;
        }

        if (infirmier.Life <= 0 && infirmier.IsSick == false)
        {
            SickPeople.Add(infirmier.gameObject);

            infirmier.Life = 0;

            infirmier.agent.speed = 0.0f;

            infirmier.IsSick = true;
            Score += infirmier.Point;
        }

    }

    public void AddDamageToChara(int dmg)
    {
        // Live counts up toward LiveMax. For example, with LiveMax 100, Live 95 and dmg 5, Live
        // reaches 100 and the round is lost.
        SC_Chara.Current.Live += dmg;

        if (SC_Chara.Current.Live >= SC_Chara.Current.LiveMax)
        {
            GStat = GameState.Lose;
        }
    }


}
