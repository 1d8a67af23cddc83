using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Trigger condition determines when the animation tween will activate.
	/// </summary>

	public enum Trigger
	{
		OnClick,
		OnHover,
		OnPress,
		OnHoverTrue,
		OnHoverFalse,
		OnPressTrue,
		OnPressFalse,
		OnActivate,
		OnActivateTrue,
		OnActivateFalse,
		OnDoubleClick,
		OnSelect,
		OnSelectTrue,
		OnSelectFalse,
	}

	/// <summary>
	/// Direction tells the tween which way to go for the given condition. Toggle lets you switch between forward and reverse on each activation.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Reverse and Forward are -1 and 1, so one is the negation of the other; Toggle is 0,
		/// neither direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Tween normally should enable the target game object.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
	}

	/// <summary>
	/// Tween should disable the target game object once it has reached its target state.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Uses the same -1/1 signs as Direction for reverse and forward.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
