// The host program: plays the Unity engine's part. It builds the scenes, runs frames on typed
// commands and prints what the screen shows.
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    const string Help = "commands: wait S | axis NAME V | press NAME | release NAME | click NAME  (# starts a comment)";

    public static void Main()
    {
        // Both the thread default and the current culture are set, so float.TryParse in the
        // command loop reads "0.5" with a dot, and the screen text prints numbers with dots on any
        // machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Start();
        System.Console.WriteLine(Show());
        string line;
        // The loop ends at the end of input, where ReadLine gives null, or once Engine.Quit is
        // set, for example by the quit button's Application.Quit.
        while (!Engine.Quit && (line = System.Console.ReadLine()) != null)
        {
            // Text after the first '#' is dropped, and repeated spaces make no empty words, so a
            // blank or comment-only line gives no words and is skipped silently.
            string[] word = line.Split('#')[0].Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0)
            {
                continue;
            }
            float value = 0f;
            // Only "wait" runs frames and prints the screen; the other commands just set input,
            // which the frames of the next "wait" see.
            if (word.Length == 2 && word[0] == "wait" && float.TryParse(word[1], out value))
            {
                Engine.Run(value);
                System.Console.WriteLine(Show());
            }
            else if (word.Length == 3 && word[0] == "axis" && float.TryParse(word[2], out value))
            {
                Input.SetAxis(word[1], value);
            }
            else if (word.Length == 2 && word[0] == "press")
            {
                // The press is queued and reaches the game at the start of the next frame:
                // GetButtonDown is true for that one frame, and GetButton is true until a release.
                Input.Press(word[1]);
            }
            else if (word.Length == 2 && word[0] == "release")
            {
                Input.Release(word[1]);
            }
            else if (word.Length == 2 && word[0] == "click")
            {
                // A click acts at once, between frames, rather than in the next frame as the input
                // commands do.
                if (!Click(word[1]))
                {
                    System.Console.WriteLine("(" + word[1] + " cannot be clicked now)");
                }
            }
            else
            {
                // A wrong word count or an unparsable number also lands here; "wait x" prints the
                // help and runs nothing.
                System.Console.WriteLine(Help);
            }
        }
    }

    /// <summary>Presses a menu button as the event system would: only while it and the EventSystem object are active.</summary>
    public static bool Click(string name)
    {
        // Engine.Live skips buttons on inactive objects, so a button under a hidden canvas cannot
        // be found; with duplicate names the first one in scene order wins.
        Button button = Engine.Live<Button>().FirstOrDefault(b => b.gameObject.name == name);
        // The menu clips hide the EventSystem with their first event and show it with their last,
        // so clicks fail while a transition plays.
        if (button == null || GameObject.Find("EventSystem") == null)
        {
            return false;
        }
        button.onClick();
        return true;
    }

    public static string Show()
    {
        // Scene 0 is the menu; any other index is shown as the level.
        return Engine.Scene == 0 ? MenuScreen() : LevelScreen();
    }

    static string MenuScreen()
    {
        string[] canvases = { "BELNENEX", "Mainmenu", "GameTitle", "Credits", "Start" };
        // The loading bar is looked up with Scenes.Get, which also finds it while its Start canvas
        // is hidden.
        return string.Format("[menu] shown: {0} | input {1} | selected: {2} | loading bar {3:F2} | cursor {4}{5}",
            string.Join(" ", canvases.Where(c => GameObject.Find(c) != null).DefaultIfEmpty("-")),
            GameObject.Find("EventSystem") == null ? "off" : "on",
            Button.selected == null ? "-" : Button.selected.gameObject.name,
            Scenes.Get("LoadingBar").GetComponent<Image>().fillAmount,
            Cursor.lockState, Cursor.visible ? "" : ", hidden");
    }

    static string LevelScreen()
    {
        SC_HUD hud = Scenes.Get("HUD").GetComponent<SC_HUD>();
        SC_Manager manager = Scenes.Get("Manager").GetComponent<SC_Manager>();
        GameObject chara = Scenes.Get("Chara");
        string[] panels = { "Lose", "Win", "Pause" };
        string text = string.Format("[level] GStat {0} | Timer {1} | Score {2} | BestScore {3} | Infected {4} | HP {5:F2} | Endurance {6:F2} | CDUltime {7:F2}\n",
            manager.GStat, hud.Timer.text, hud.Score.text, hud.BestScore.text, hud.Infected.text,
            hud.HP.fillAmount, hud.Endurance.fillAmount, hud.CDUltime.fillAmount);
        text += "panels: " + string.Join(" ", panels.Where(p => GameObject.Find(p) != null).DefaultIfEmpty("-"));
        if (hud.Win.activeInHierarchy)
        {
            text += string.Format(" | WinScore {0} | WinBestScore {1}", hud.WinScore.text, hud.WinBestScore.text);
        }
        text += string.Format("\nChara at {0} facing {1:F0} {2}", chara.transform.position,
            chara.transform.rotation.eulerAngles.y, chara.GetComponent<Animator>().State);
        // Engine.Objects is not filtered on active state, so hidden patients and nurses are listed
        // too.
        foreach (GameObject g in Engine.Objects.Where(o => o.tag == "Patient" || o.tag == "Infirmier"))
        {
            SC_Patient patient = g.GetComponent<SC_Patient>();
            SC_Infirmier nurse = g.GetComponent<SC_Infirmier>();
            // Any tagged object without SC_Patient is read as a nurse. A patient shows its current
            // waypoint, or "-" when it has no route, as Patient1 has none.
            GameObject target = patient != null ? (patient.IATarget.Length > 0 ? patient.IATarget[patient.IATargetIndex].gameObject : null) : nurse.Target;
            // The bar is the entry of the current SC_EnemyLife whose Owner is this object; "-"
            // when there is no SC_EnemyLife or no such entry.
            EnemyObject bar = SC_EnemyLife.Current == null ? null : SC_EnemyLife.Current.Enemy.FirstOrDefault(e => e.Owner == g);
            text += string.Format("\n{0} at {1} Life {2} IsSick {3} target {4} {5} | bar {6}", g.name, g.transform.position,
                patient != null ? patient.Life : nurse.Life, patient != null ? patient.IsSick : nurse.IsSick,
                target == null ? "-" : target.name, g.GetComponent<Animator>().State,
                bar == null ? "-" : string.Format("{0:F2} at ({1:F0}, {2:F0})", bar.Icon.fillAmount, bar.Icon.transform.position.x, bar.Icon.transform.position.y));
        }
        return text;
    }
}
