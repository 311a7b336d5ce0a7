/*
 * Switches between panels laid side by side. It activates the target panel and fires enter and
 * exit animator triggers. After a wait scaled by speed, it deactivates the old panel and records
 * the new index. MoveTo starts the MoveSubMenu coroutine, which holds _isMoving so that any call
 * made during a transition is dropped. SetTriggers, DisableFrom and SetBoolForAll are hooks that
 * the subclass overrides: it keeps panel 0 visible beside panels 1 and 2, shows one of two arrow
 * objects, and never deactivates the old panel.
 */
using System.Collections;
using UnityEngine;

public class HorizontalSwipingMenu : MonoBehaviour
{
	public RectTransform[] menus;

	/// <summary>
	/// Index of the panel on show. It changes only when a transition ends, not when it starts.
	/// </summary>
	public int selectedIndex = 0;

	/// <summary>
	/// Set and cleared only by MoveSubMenu. While it is true, MoveTo returns at once.
	/// </summary>
	protected bool _isMoving = false;

	/// <summary>
	/// ResetMenu plays this state at normalized time 1, which is the end of the state.
	/// </summary>
	protected virtual int ResetHash { get { return Animator.StringToHash("entreeGauche"); } }

	void Start()
	{
		// Panel 0 starts visible, and the others stay hidden until MoveTo activates them.
		menus[0].gameObject.SetActive(true);

		for (int i = 1; i < menus.Length; i++)
		{
			menus[i].gameObject.SetActive(false);
		}
	}

	public virtual void ResetMenu()
	{
		Debug.Log("Resetting play menu");
		var menu = menus[0];
		menu.gameObject.SetActive(true);
		var animator = menu.GetComponent<Animator>();
		// After 0.1 s the state jumps to its end, so the panel shows its final pose without
		// playing through.
		this.ExecuteAfter(() =>
		{
			animator.Play(ResetHash, 0, 1f);
		}, 0.1f);

		for (int i = 1; i < menus.Length; i++)
		{
			menus[i].gameObject.SetActive(false);
		}

		selectedIndex = 0;
	}

	public void MoveTo(int index)
	{
		// The default speed of 2 makes the coroutine wait 0.75 / 2 = 0.375 s.
		MoveTo(index, 2f);
	}

	public virtual void MoveTo(int index, float animationSpeed)
	{
		if (_isMoving)
		{
			return;
		}

		if (index == selectedIndex)
		{
			return;
		}

		string animatorBool;
		// The bool name depends only on the target: index 0 uses "gauche" and every other index
		// uses "droite".
		if (index == 0)
		{
			animatorBool = "gauche";
		}
		else
		{
			animatorBool = "droite";
		}

		// The target is activated before the coroutine sets its triggers.
		menus[index].gameObject.SetActive(true);
		// With menu animations hidden, the bools are never set, but the triggers still fire.
		if (!PlayerInfo.PlayerData.HideMenuAnimations)
		{
			SetBoolForAll(index, animatorBool, true);
		}
		StartCoroutine(MoveSubMenu(selectedIndex, index, animatorBool, animationSpeed));

		SoundEffectsManager.Current().Play("panneau selection");
		SoundEffectsManager.Current().Play("panneaux deplacement");
	}

	private IEnumerator MoveSubMenu(int from, int to, string animatorBool, float animationSpeed)
	{
		this._isMoving = true;

		var animatorTo = menus[to].GetComponent<Animator>();
		animatorTo.speed = animationSpeed;

		var animatorFrom = menus[from].GetComponent<Animator>();
		animatorFrom.speed = animationSpeed;

		SetTriggers(animatorFrom, from, animatorTo, to);

		// The wait shrinks as speed grows: speed 1 waits 0.75 s and speed 2 waits 0.375 s.
		yield return new WaitForSeconds(0.75f / animationSpeed);

		DisableFrom(from, to);
		if (!PlayerInfo.PlayerData.HideMenuAnimations)
		{
			SetBoolForAll(to, animatorBool, false);
		}

		// selectedIndex changes only here, so during a transition MoveTo still compares against
		// the old panel.
		this._isMoving = false;
		this.selectedIndex = to;
	}

	protected virtual void SetTriggers(Animator animatorFrom, int from, Animator animatorTo, int to)
	{
		// Moving to a lower index, the new panel enters from the left and the old one leaves to
		// the right; a higher index mirrors this.
		if (from > to)
		{
			animatorTo.SetTrigger("entreeGauche");
			animatorFrom.SetTrigger("sortieDroite");
		}
		else
		{
			animatorTo.SetTrigger("entreeDroite");
			animatorFrom.SetTrigger("sortieGauche");
		}
	}

	protected virtual void DisableFrom(int from, int to)
	{
		var animatorFrom = menus[from].GetComponent<Animator>();
		animatorFrom.gameObject.SetActive(false);
	}

	protected virtual void SetBoolForAll(int index, string animatorBool, bool value)
	{
		var animators = menus[index].GetComponentsInChildren<Animator>(false, false);
		foreach (var animator in animators)
		{
			// Only animators on active objects are changed.
			if (animator.gameObject.activeSelf)
			{
				// Warnings are muted around SetBool so that a child animator without this
				// parameter logs nothing.
				animator.logWarnings = false;
				animator.SetBool(animatorBool, value);
				animator.logWarnings = true;
			}
		}
	}
}

public class HorizontalSwipingMenuPlay : HorizontalSwipingMenu
{
	/// <summary>
	/// On reset, panel 0 jumps to the end of its shifted-right state.
	/// </summary>
	protected override int ResetHash { get { return Animator.StringToHash("decalageDroite"); } }

	public override void ResetMenu()
	{
		this.transform.FindChildRecursively("Flèche A").gameObject.SetActive(false);
		this.transform.FindChildRecursively("Flèche B").gameObject.SetActive(false);

		base.ResetMenu();
	}

	public override void MoveTo(int index, float animationSpeed)
	{
		// Checked here as well, so the arrows do not change for a move that the base would drop.
		if (_isMoving)
		{
			return;
		}

		// Arrow A goes with index 1 and arrow B with index 2, and neither shows for 0. Any other
		// index leaves the arrows as they are.
		if (index == 0)
		{
			this.transform.FindChildRecursively("Flèche A").gameObject.SetActive(false);
			this.transform.FindChildRecursively("Flèche B").gameObject.SetActive(false);
		}
		else if (index == 1)
		{
			this.transform.FindChildRecursively("Flèche A").gameObject.SetActive(true);
			this.transform.FindChildRecursively("Flèche B").gameObject.SetActive(false);
		}
		else if (index == 2)
		{
			this.transform.FindChildRecursively("Flèche A").gameObject.SetActive(false);
			this.transform.FindChildRecursively("Flèche B").gameObject.SetActive(true);
		}

		base.MoveTo(index, animationSpeed);
	}

	protected override void SetTriggers(Animator animatorFrom, int from, Animator animatorTo, int to)
	{
		// Cases are tried in order. A move between 1 and 2 sends both panels to the right. A move
		// from 1 or 2 to above 2 also sends panel 0 out. Leaving 0 shifts panel 0 left beside the
		// new panel. Returning to 1 or 2 brings panel 0 back in. Returning to 0 sends every other
		// panel out to the right. A move between two panels above 2 sets no trigger.
		if ((from == 1 && to == 2) || (from == 2 && to == 1))
		{
			animatorTo.SetTrigger("entreeDroite");
			animatorFrom.SetTrigger("sortieDroite");
		}
		else if ((from == 1 || from == 2) && to > 2)
		{
			animatorTo.SetTrigger("entreeDroite");
			animatorFrom.SetTrigger("sortieGauche");

			menus[0].GetComponent<Animator>().SetTrigger("sortie");
		}
		else if (from == 0)
		{
			animatorTo.SetTrigger("entreeDroite");
			animatorFrom.SetTrigger("decalageGauche");
		}
		else if (to == 1 || to == 2)
		{
			animatorTo.SetTrigger("entreeGauche");
			animatorFrom.SetTrigger("sortieDroite");

			menus[0].GetComponent<Animator>().SetTrigger("entree");
		}
		else if (to == 0)
		{
			menus[0].GetComponent<Animator>().SetTrigger("decalageDroite");

			for (int i = 1; i < menus.Length; i++)
			{
				menus[i].GetComponent<Animator>().SetTrigger("sortieDroite");
			}
		}
	}

	protected override void SetBoolForAll(int index, string animatorBool, bool value)
	{
		base.SetBoolForAll(index, animatorBool, value);

		// Runs before selectedIndex is updated. Panel 0 gets the bool when the move leaves 0 or
		// either end is above 2, which are the cases where SetTriggers moves panel 0.
		if (selectedIndex == 0 || index > 2 || selectedIndex > 2)
		{
			base.SetBoolForAll(0, animatorBool, value);
		}
	}

	/// <summary>
	/// Left empty, so no panel is deactivated after a move.
	/// </summary>
	protected override void DisableFrom(int from, int to)
	{
	}
}
