/*
 * One HUD bar; SetProcess writes its value straight into the image's fillAmount.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpUI : MonoBehaviour
{
    public Image Bar;

    public void SetProcess(float process)
    {
        Bar.fillAmount = process;
    }
}
