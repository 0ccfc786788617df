using UnityEngine;
using UnityEngine.UI;

public class InfirmiereAttack : MonoBehaviour
{
    public Transform LoadingBar;
    public float currentAmount;
    public float speed;

    // Start is called before the first frame update
    void Start()
    {
        currentAmount = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Fill rises by speed units per second toward 100, so at speed 20 the bar fills and wraps
        // to empty every 5 seconds.
        currentAmount += speed * Time.deltaTime;
        LoadingBar.GetComponent<Image>().fillAmount = currentAmount / 100;
        if(currentAmount >= 100)
        {
            currentAmount = 0f;
        }
    }
}
