using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class EnemyObject
{
    public Image Icon { get; set; }
    public GameObject Owner { get; set; }
}
public class SC_EnemyLife : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// Gets my current.
    /// </summary>
    /// <value>My current.</value>
    public static SC_EnemyLife Current
    {
        get
        {
            return current;
        }
    }
    #endregion

    #region Variable

    #region Private Variable
    private static SC_EnemyLife current;
    #endregion

    #region Public Variable
    public List<EnemyObject> Enemy = new List<EnemyObject>();
    public Vector3 Offset;
    public Transform Parent;
    #endregion

    #endregion

    #region Built-in Functions
    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        current = this;
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        Draw();
    }

    #endregion

    #region Custom Functions

    public void AddToEnemy(GameObject Go, Image I)
    {
        // Each enemy gets its own copy of the bar, so destroying one entry's icon leaves the
        // prefab untouched.
        Image Img = Instantiate(I);

        Enemy.Add(new EnemyObject { Owner = Go, Icon = Img});
    }

    public void RemoveFromEnemy(GameObject o)
    {
        // RemoveAt inside a forward loop skips the element that slides into slot i, so two
        // adjacent entries for the same owner are not both removed.
        for (int i = 0; i < Enemy.Count; i++)
        {
            if (Enemy[i].Owner == o)
            {
                Destroy(Enemy[i].Icon.gameObject);
                Enemy.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Bar fill is Life / LifeStart, so a patient at 3 of 10 shows 0.3; a LifeStart of zero yields
    /// an infinite or NaN fill.
    /// </summary>
    public void Draw()
    {
        foreach (var E in Enemy)
        {
            if(E.Owner.GetComponent<SC_Patient>() != null)
            {
                E.Icon.fillAmount = (float)E.Owner.GetComponent<SC_Patient>().Life / E.Owner.GetComponent<SC_Patient>().LifeStart;
            }
            else if (E.Owner.GetComponent<SC_Infirmier>() != null)
            {
                E.Icon.fillAmount = (float)E.Owner.GetComponent<SC_Infirmier>().Life / E.Owner.GetComponent<SC_Infirmier>().LifeStart;
            }

            // Reparenting every frame puts icons under Parent even if they were created elsewhere.
            E.Icon.transform.SetParent(Parent);
            // Offset is added in screen pixels, so the bar sits at a fixed pixel distance from the
            // enemy whatever its depth.
            Vector3 TargetPosition = Camera.main.WorldToScreenPoint(E.Owner.transform.position) + Offset;

            E.Icon.transform.position = TargetPosition;
        }
    }
    #endregion
}
