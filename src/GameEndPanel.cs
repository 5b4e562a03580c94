using TMPro;
using UnityEngine;

/// <summary>
/// The panel shown on a win or a game over, with the coins this level earned.
/// </summary>
public class GameEndPanel : MonoBehaviour
{
    public static bool giftCoinWillBe;
    public TextMeshProUGUI coinText;
    public GameObject giftMark;

    private void OnEnable()
    {
        LevelManager.canvas.gameText.text = LevelManager.win ? "YOU WIN" : "GAME OVER";
        coinText.text = ((int)LevelManager.coin).ToString();
        giftMark.SetActive(giftCoinWillBe);
        giftCoinWillBe = false;
    }
}
