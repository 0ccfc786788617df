/*
 * Tests that play the game end to end: each test sets input axes and buttons, advances time
 * through Engine.Run and Engine.Frame, then reads scene objects, components and Program.Show()
 * text. The helpers share one route into a level (Level), a bounded frame loop (RunUntil) and name
 * lookups through Scenes.Get. Engine, Input, PlayerPrefs.Path and SC_Manager.Current are static,
 * so test parallelization is turned off at assembly level and the constructor resets that state
 * before each test.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the program afresh, builds the scenes through the host and drives them by input and frames.</summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test. A new Guid file for PlayerPrefs therefore keeps
    /// a BestScore saved by one test from showing up in another.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.Path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
        Scenes.Start();
    }

    /// <summary>
    /// File.Delete does not throw when the file was never written, so a test that saved no prefs
    /// still disposes cleanly.
    /// </summary>
    public void Dispose()
    {
        File.Delete(PlayerPrefs.Path);
    }

    static T Get<T>(string name)
    {
        return Scenes.Get(name).GetComponent<T>();
    }

    /// <summary>From the menu's intro to the level's first frames, as a player gets there.</summary>
    static void Level()
    {
        // The first 2.6 s cover the menu intro. Before it ends, clicking playBtn returns false, as
        // MenuIntroCreditsStartAndLoad checks.
        Engine.Run(2.6f);
        Assert.True(Program.Click("playBtn"));
        Assert.True(Program.Click("letsGoBtn"));
        // A short run lets the loaded level take its first frames before a test reads or moves its
        // objects.
        Engine.Run(0.04f);
    }

    /// <summary>
    /// done is checked before every frame, and the loop stops after 1000 frames at most. The final
    /// assert fails the test when the condition was never reached, instead of letting it hang.
    /// </summary>
    static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Engine.Frame();
        }
        Assert.True(done());
    }

    /// <summary>
    /// Only direct children are counted, so spit objects nested deeper under the transform are not
    /// included.
    /// </summary>
    static int Spits(Transform t)
    {
        return Enumerable.Range(0, t.childCount).Count(i => t.GetChild(i).tag == "Spit");
    }

    [Fact]
    public void MenuIntroCreditsStartAndLoad()
    {
        Assert.False(Program.Click("playBtn"));
        Engine.Run(2.6f);
        Assert.Contains("shown: Mainmenu GameTitle | input on | selected: playBtn", Program.Show());
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.True(Program.Click("CreditsBtn"));
        Engine.Run(0.7f);
        // 0.7 s after Credits opens, the back button still refuses clicks. Another 0.4 s (1.1 s in
        // all) makes it usable.
        Assert.False(Program.Click("backCreditsBtn"));
        Engine.Run(0.4f);
        Assert.Contains("shown: Credits | input on | selected: backCreditsBtn", Program.Show());
        Assert.True(Program.Click("backCreditsBtn"));
        Engine.Run(1.02f);
        Assert.Contains("shown: Mainmenu GameTitle | input on | selected: CreditsBtn", Program.Show());
        Assert.True(Program.Click("playBtn"));
        // Play needs no wait: the Start panel and its letsGoBtn selection appear in the same call.
        Assert.Contains("shown: GameTitle Start | input on | selected: letsGoBtn", Program.Show());
        Assert.True(Program.Click("letsGoBtn"));
        Engine.Frame();
        Assert.Equal(1, Engine.Scene);
        Assert.NotNull(GameObject.Find("Chara"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Engine.Run(2.6f);
        Assert.True(Program.Click("quitBtn"));
        Assert.True(Engine.Quit);
    }

    [Fact]
    public void LoadingBarFillsAndWraps()
    {
        Engine.Run(2.6f);
        Program.Click("playBtn");
        Image bar = Get<Image>("LoadingBar");
        Engine.Run(1f);
        // 0.2 after 1 s is a fill rate of 0.2 per second. After 5.1 s the bar would be at 1.02, so
        // it has wrapped to about 0.02, within 0 to 0.05.
        Assert.Equal(0.2f, bar.fillAmount, 3);
        Engine.Run(4.1f);
        Assert.InRange(bar.fillAmount, 0f, 0.05f);
    }

    [Fact]
    public void CharaMovesTurnsAndBlends()
    {
        Level();
        Transform chara = Scenes.Get("Chara").transform;
        Animator anim = Get<Animator>("Chara");
        Input.SetAxis("Horizontal", 1f);
        Engine.Run(1f);
        // One second at full Horizontal moves Chara about 5 units along x and turns it to face +x
        // (90°).
        Assert.InRange(chara.position.x, 4.8f, 5.2f);
        Assert.InRange(chara.rotation.eulerAngles.y, 88f, 92f);
        Assert.Equal(1f, anim.GetFloat("BlendIdleMove"));
        Assert.Equal(1f, anim.GetFloat("BlendXY"));
        Input.SetAxis("RotateY", -1f);
        Engine.Frame();
        Assert.Equal(180f, chara.rotation.eulerAngles.y, 1);
        Input.SetAxis("Horizontal", 0f);
        Input.SetAxis("RotateY", 0f);
        Engine.Run(1f);
        Assert.Equal(0f, anim.GetFloat("BlendIdleMove"));
    }

    [Fact]
    public void CameraLagsAndMiniMapStaysOverChara()
    {
        Level();
        Transform chara = Scenes.Get("Chara").transform;
        Transform view = Scenes.Get("Main Camera").transform;
        Transform map = Scenes.Get("MiniMap").transform;
        Input.SetAxis("Vertical", 1f);
        Engine.Run(0.5f);
        // The camera trails: its z is still at least half a unit short of its settled offset of
        // chara.z - 8. The mini map sits exactly over Chara at height 30.
        Assert.InRange(view.position.z, -8f, chara.position.z - 8.5f);
        Assert.Equal((chara.position.x, 30f, chara.position.z), (map.position.x, map.position.y, map.position.z));
        Input.SetAxis("Vertical", 0f);
        Engine.Run(5f);
        Assert.Equal(chara.position.z - 8f, view.position.z, 1);
    }

    [Fact]
    public void SpitInfectsPatientOncePushesBoxAndIsRemovedOnRelease()
    {
        Level();
        SC_Patient patient = Get<SC_Patient>("Patient1");
        SC_Manager manager = Get<SC_Manager>("Manager");
        Transform chara = Scenes.Get("Chara").transform;
        // Holding Attack for 0.3 s plays the Attack state, spawns one spit under Chara and has
        // already damaged Patient1 to Life 8.
        Input.Press("Attack");
        Engine.Run(0.3f);
        Assert.Equal("Attack", Get<Animator>("Chara").State);
        Assert.Equal(1, Spits(chara));
        Assert.Equal(8, patient.Life);
        Engine.Run(2f);
        Assert.True(patient.IsSick);
        Assert.Equal(0f, patient.agent.speed);
        Assert.Equal(10, manager.Score);
        Assert.Equal(new[] { patient.gameObject }, manager.SickPeople);
        Assert.True(Get<SC_Chara>("Chara").Endurance < 100f);
        // Releasing the button removes the spit within one frame.
        Input.Release("Attack");
        Engine.Frame();
        Assert.Equal(0, Spits(chara));

        // With both aim axes at 1 the spit points toward +x and +z and pushes the Box past 3.1 on
        // both. Score stays 10, so the patient who is already sick scores nothing more.
        Input.SetAxis("RotateX", 1f);
        Input.SetAxis("RotateY", 1f);
        Input.Press("Attack");
        Engine.Run(0.5f);
        Vector3 box = Scenes.Get("Box").transform.position;
        Assert.True(box.x > 3.1f && box.z > 3.1f);
        Assert.Equal(10, manager.Score);
    }

    [Fact]
    public void EmptyEnduranceLocksAttacksUntilFull()
    {
        Level();
        SC_Chara chara = Get<SC_Chara>("Chara");
        Input.Press("Attack");
        // Once endurance locks, one more frame shows no spit even with Attack held. After 4.5 s it
        // is still locked, and it unlocks only when Endurance is back to exactly 100.
        RunUntil(() => !chara.EnduranceOn);
        Engine.Frame();
        Assert.Equal(0, Spits(chara.transform));
        Engine.Run(4.5f);
        Assert.False(chara.EnduranceOn);
        RunUntil(() => chara.EnduranceOn);
        Assert.Equal(100f, chara.Endurance);
    }

    [Fact]
    public void SpecialCostsCoolsDownAndHitsLayerTenOnce()
    {
        Level();
        // The Box is placed between Chara and Patient1, which stands at (0, 0, 4). The unchanged
        // Box position afterwards shows the special does not push it.
        Scenes.Get("Box").transform.position = new Vector3(0f, 0f, 2f);
        SC_Chara chara = Get<SC_Chara>("Chara");
        SC_Patient patient = Get<SC_Patient>("Patient1");
        Image cd = Get<Image>("CDUltime");
        // The special fires on the button's release. The first one takes Patient1 from its start
        // to Life 6.
        Input.Release("Ultime");
        Engine.Run(1f);
        Assert.Equal(6, patient.Life);
        Assert.Equal(Scenes.Get("Box").transform.position, new Vector3(0f, 0f, 2f));
        Assert.InRange(chara.Endurance, 60f, 81f);
        // A fill of 0.25 after 1 s and 0.5 after 2 s is a 4 s cooldown. A second release inside it
        // leaves Life at 6.
        Assert.Equal(0.25f, cd.fillAmount, 1);
        Input.Release("Ultime");
        Engine.Run(1f);
        Assert.Equal(6, patient.Life);
        Assert.Equal(0.5f, cd.fillAmount, 1);
        Engine.Run(2.1f);
        Assert.True(cd.fillAmount >= 1f);
        // After 4.1 s the cooldown is full, and this third release lands a second hit, taking Life
        // from 6 to 2.
        Input.Release("Ultime");
        Engine.Run(0.5f);
        Assert.Equal(2, patient.Life);
    }

    [Fact]
    public void EffectRemovesItselfAfterItsTimer()
    {
        Level();
        Input.Release("Ultime");
        Engine.Run(0.3f);
        // Instantiate names the copy with a "(Clone)" suffix. The effect is gone within 1.3 s of
        // the release.
        Assert.NotNull(GameObject.Find("Special(Clone)"));
        Engine.Run(1f);
        Assert.Null(GameObject.Find("Special(Clone)"));
    }

    [Fact]
    public void PatientsPatrolReactToHitsAndShowInfection()
    {
        Level();
        SC_Patient walker = Get<SC_Patient>("Patient2");
        SC_Patient still = Get<SC_Patient>("Patient1");
        string visited = "";
        // Sampling once a second for 17 s and appending the index only when it changes records the
        // order of targets. "1201" means the walker went to targets 1, 2, 0 and back to 1.
        for (int second = 0; second < 17; second++)
        {
            Engine.Run(1f);
            visited += visited.EndsWith(walker.IATargetIndex.ToString()) ? "" : walker.IATargetIndex.ToString();
        }
        Assert.Equal("1201", visited);
        Assert.Equal(new Vector3(0f, 0f, 4f), still.transform.position);
        // 3 damage plays Hit. 7 more makes the patient sick, switches it to IdleInfected and sets
        // the shader's _SicknessIntensity to 1.
        SC_Manager.Current.AddDamageToPatient(still, 3);
        Engine.Frame();
        Assert.Equal("Hit", still.anim.State);
        SC_Manager.Current.AddDamageToPatient(still, 7);
        Engine.Frame();
        Assert.Equal("IdleInfected", still.anim.State);
        Assert.Equal(1f, still.GetComponentInChildren<SkinnedMeshRenderer>().material.GetFloat("_SicknessIntensity"));
    }

    [Fact]
    public void HudAndLifeBarsShowTheRoundUntilItEnds()
    {
        Level();
        SC_Chara chara = Get<SC_Chara>("Chara");
        SC_Patient patient = Get<SC_Patient>("Patient1");
        chara.Live = 25;
        patient.Life = 3;
        Engine.Run(1f);
        // HP 0.25 from Live 25 is Live / 100. Timer 59 is one second off a 60 s round.
        Assert.Contains("Timer 59 | Score 0 | BestScore 0 | Infected 0 | HP 0.25 | Endurance 1.00", Program.Show());
        EnemyObject bar = SC_EnemyLife.Current.Enemy.Single(e => e.Owner == patient.gameObject);
        // Life 3 gives a fill of 0.3, so the bar divides Life by 10. Patient1's bar sits at x 400,
        // and Patient2's sits to its left.
        Assert.Equal(0.3f, bar.Icon.fillAmount, 3);
        Assert.Equal(400f, bar.Icon.transform.position.x, 1);
        Assert.True(SC_EnemyLife.Current.Enemy.Single(e => e.Owner.name == "Patient2").Icon.transform.position.x < 400f);
        Assert.Equal(3, SC_EnemyLife.Current.Enemy.Count);
        // Forcing Lose clears all three life bars and destroys their objects within one frame.
        SC_Manager.Current.GStat = SC_Manager.GameState.Lose;
        Engine.Frame();
        Assert.Empty(SC_EnemyLife.Current.Enemy);
        Assert.Null(GameObject.Find("LifeBar(Clone)"));
    }

    [Fact]
    public void PauseTogglesTimeAndPanel()
    {
        Level();
        SC_Manager manager = Get<SC_Manager>("Manager");
        Input.Press("Pause");
        Input.Release("Pause");
        Engine.Run(1f);
        Assert.Equal(SC_Manager.GameState.Pause, manager.GStat);
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("panels: Pause", Program.Show());
        // Press and release in the same step pause the game. Only 0.02 s of the 60 s timer passed
        // before timeScale 0 froze it, although a full second was run.
        Assert.Equal(59.98f, manager.Timer, 2);
        Input.Press("Pause");
        Input.Release("Pause");
        Engine.Frame();
        Assert.Equal(SC_Manager.GameState.Play, manager.GStat);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("panels: -", Program.Show());
    }

    [Fact]
    public void CountdownLosesThenMenuLoads()
    {
        Level();
        Get<SC_Manager>("Manager").Timer = 0.1f;
        Engine.Run(0.2f);
        Assert.Contains("GStat Lose", Program.Show());
        // The trailing newline checks that only the Lose panel is listed. 3 s later scene 0, the
        // menu, is loaded again.
        Assert.Contains("panels: Lose\n", Program.Show());
        Engine.Run(3f);
        Assert.Equal(0, Engine.Scene);
    }

    [Fact]
    public void ExitWinsAndKeepsOnlyABetterBestScore()
    {
        // Both rounds run in one test and share the prefs file. A score of 10 beats 0 and is
        // saved; a later 4 keeps the best at 10. BestScore text at level start shows the value
        // carried over.
        foreach (var (score, before, best) in new[] { (10, 0, 10), (4, 10, 10) })
        {
            Level();
            Assert.Equal(before.ToString(), Get<Text>("BestScore").text);
            SC_Manager.Current.Score = score;
            // At z -13.5 Chara reaches the exit, which shows the Win panel with the round's and
            // the best score.
            Scenes.Get("Chara").transform.position = new Vector3(0f, 0f, -13.5f);
            Engine.Run(0.1f);
            Assert.Contains("panels: Lose Win | WinScore " + score + " | WinBestScore " + best, Program.Show());
            Assert.Equal(best, PlayerPrefs.GetInt("BestScore"));
            Engine.Run(3f);
            Assert.Equal(0, Engine.Scene);
        }
    }

    [Fact]
    public void NurseHealsTheNearestSickAndTakesThePointsBack()
    {
        Level();
        SC_Infirmier nurse = Get<SC_Infirmier>("Infirmier");
        SC_Patient near = Get<SC_Patient>("Patient1");
        SC_Patient far = Get<SC_Patient>("Patient2");
        nurse.transform.position = new Vector3(6f, 0f, 10f);
        // Chara is placed far away so that only the sick patients draw the nurse.
        Scenes.Get("Chara").transform.position = new Vector3(20f, 0f, -10f);
        SC_Manager.Current.AddDamageToPatient(far, 10);
        SC_Manager.Current.AddDamageToPatient(near, 10);
        Engine.Frame();
        // far was hurt first, yet the nurse picks near, the nearer of the two.
        Assert.Same(near.gameObject, nurse.Target);
        Assert.True(near.WillBeSave);
        RunUntil(() => !near.IsSick);
        // Healing restores Life 10 and takes Score from 20 (two infections at 10 each) back to 10.
        // The healed patient walks again at speed 2.
        Assert.Equal((10, 10), (near.Life, SC_Manager.Current.Score));
        Assert.Equal(2f, near.agent.speed);
        Assert.Equal(new[] { far.gameObject }, SC_Manager.Current.SickPeople);
        Engine.Frame();
        Assert.Same(far.gameObject, nurse.Target);
        // Chara 2 units in front of the nurse draws it away from far, and far loses its WillBeSave
        // mark.
        Scenes.Get("Chara").transform.position = nurse.transform.position + nurse.transform.forward * 2f;
        Engine.Frame();
        Assert.Equal("Chara", nurse.Target.name);
        Assert.Equal(new[] { far.gameObject }, SC_Manager.Current.SickPeople);
        Assert.False(far.WillBeSave);
    }

    [Fact]
    public void NurseSeesAheadChasesAndInjectsUntilLost()
    {
        Level();
        SC_Infirmier nurse = Get<SC_Infirmier>("Infirmier");
        SC_Chara chara = Get<SC_Chara>("Chara");
        chara.transform.position = new Vector3(12f, 0f, 14f);
        Engine.Run(0.1f);
        Assert.Null(nurse.Target);
        // At (12, 0, 14) Chara goes unseen; at (2, 0, 14), ahead of the nurse, it becomes the
        // target.
        chara.transform.position = new Vector3(2f, 0f, 14f);
        Engine.Frame();
        Assert.Same(chara.gameObject, nurse.Target);
        RunUntil(() => nurse.AttackLaunch);
        Assert.Equal(0f, nurse.agent.speed);
        RunUntil(() => nurse.AttackImage.fillAmount > 0.5f);
        // The asserts show each injection adds 10 to Live, and the syringe object appears. From
        // Live 95, one more injection gives 105 when the round is lost.
        RunUntil(() => chara.Live == 10);
        Assert.NotNull(GameObject.Find("Syringe(Clone)"));
        Engine.Frame();
        Assert.Equal("Hit", chara.GetComponent<Animator>().State);
        chara.Live = 95;
        RunUntil(() => SC_Manager.Current.GStat == SC_Manager.GameState.Lose);
        Assert.Equal(105, chara.Live);
    }

    [Fact]
    public void SpitInfectsANurseThatThenNoLongerAttacks()
    {
        Level();
        SC_Infirmier nurse = Get<SC_Infirmier>("Infirmier");
        SC_Chara chara = Get<SC_Chara>("Chara");
        // Patient1 is moved out of the spit's path so the nurse at (0, 0, 3) is the one infected.
        // The score of 20 is what infecting the nurse earns.
        Scenes.Get("Patient1").transform.position = new Vector3(-10f, 0f, 0f);
        nurse.transform.position = new Vector3(0f, 0f, 3f);
        Input.Press("Attack");
        RunUntil(() => nurse.IsSick);
        Assert.Equal(20, SC_Manager.Current.Score);
        Assert.Contains(nurse.gameObject, SC_Manager.Current.SickPeople);
        int live = chara.Live;
        // Over 4 s the infected nurse takes nothing from Chara's Live.
        Engine.Run(4f);
        Assert.Equal(live, chara.Live);
        Assert.Equal("IdleInfected", nurse.GetComponent<Animator>().State);
        GameObject healer = UnityEngine.Object.Instantiate(SC_Manager.Current.Infirmier, new Vector3(0f, 0f, 12f), Quaternion.identity, null);
        Engine.Run(0.1f);
        // A fresh nurse spawned at (0, 0, 12) targets the infected nurse, as with sick patients.
        Assert.Same(nurse.gameObject, healer.GetComponent<SC_Infirmier>().Target);
    }

    [Fact]
    public void NursesSpawnAtSpawnPointsAndGrowTougher()
    {
        Level();
        SC_Manager manager = Get<SC_Manager>("Manager");
        // With the timer at 0.5 and a 1 s cooldown, the first nurse appears within 0.6 s and the
        // second 1 s later, at x = ±12.
        manager.SpawnInfirmierCD = 1f;
        manager.SpawnInfirmierCDTimer = 0.5f;
        Transform nurses = manager.InfirmierParent;
        Engine.Run(0.6f);
        Assert.Equal(1, nurses.childCount);
        Assert.Equal(12f, Math.Abs(nurses.GetChild(0).position.x));
        Engine.Run(1f);
        Assert.Equal(2, nurses.childCount);
        // Lives of 10 then 15 show each spawn adds 5. The prefab's LifeStart staying at 10 shows
        // the increase lands on the spawned nurses, not on the prefab.
        Assert.Equal(new[] { 10, 15 }, new[] { 0, 1 }.Select(i => nurses.GetChild(i).GetComponent<SC_Infirmier>().Life));
        Assert.Equal(10, manager.Infirmier.GetComponent<SC_Infirmier>().LifeStart);
    }
}
