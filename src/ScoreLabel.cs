using UnityEngine;

public class ScoreLabel : MonoBehaviour
{
    public AnimationLabel[] labels;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// labels[0] is the ones digit and extra digits are dropped. Example: 1234 on three labels
    /// shows 234.
    /// </summary>
    public void SetNumber(int number, bool animation = true)
    {
        int _number = number;
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].SetNewValue(_number % 10, animation);
            _number /= 10;
        }
    }
}
