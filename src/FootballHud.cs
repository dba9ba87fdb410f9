/*
 * Mirrors Football's state each frame. The balance bar is shown only while balancing, and the
 * score only otherwise. The marker sits at ball position times 250, so -1..1 spans -250..250. Fail
 * sets the best-score text.
 */
using UnityEngine;
using UnityEngine.UI;

public class FootballHud : MonoBehaviour
{
    [SerializeField]
    private GameObject balanceHolder;
    [SerializeField]
    private RectTransform balanceBall;

    [SerializeField]
    private Text score;
    [SerializeField]
    private Text bestScore;

    void Update()
    {
        balanceHolder.gameObject.SetActive(Football.Instance.GetState() == Football.FootballState.FS_Balance);
        score.gameObject.SetActive(!(Football.Instance.GetState() == Football.FootballState.FS_Balance));

        balanceBall.anchoredPosition = new Vector2(Football.Instance.GetBalancePosition() * 250.0f, balanceBall.anchoredPosition.y);
        score.text = Football.Instance.GetScore().ToString();
    }

    public void Fail(string recordText)
    {
        bestScore.text = recordText;
    }
}
