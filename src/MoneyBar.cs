/*
 * Copies MainManager's coin count into the text every frame and plays a coin-gain animation on
 * request.
 */
using UnityEngine;

public class MoneyBar : BaseSceneManager<MoneyBar>
{
	[SerializeField]
	private UnityEngine.UI.Text coins;
	[SerializeField]
	private Animator animator;

	private void Update ()
	{
		coins.text = BaseGameManager<MainManager>.GetInstance().GetCoins().ToString();
	}

	public void SetTextColor (Color textColor)
	{
		coins.color = textColor;
	}

	public void PlusOne ()
	{
		// Starting at normalized time 0 on layer 0 replays the state even if it is already
		// playing.
		animator.Play("Base Layer.OneWormEaten", 0, 0f);
	}

	public void PlusThree ()
	{
		animator.Play("Base Layer.ThreeWormsEaten", 0, 0f);
	}

	public void PlusFive ()
	{
		animator.Play("Base Layer.FiveWormsEaten", 0, 0f);
	}

	public void PlusTen ()
	{
		animator.Play("Base Layer.TenWormsEaten", 0, 0f);
	}
	
}
