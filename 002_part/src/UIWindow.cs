using UnityEngine;

/// <summary>
/// Panel that fades its CanvasGroup in when opened and out when closed, or switches at once when
/// forced. OnBegun runs as opening starts, OnOpened and OnClosed when the fade has ended. A closed
/// window stays active (its coroutines keep running) but is transparent and lets raycasts through.
/// </summary>
public class UIWindow : MonoBehaviour
{
	public float transitionDuration = 0.25f;

	private CanvasGroup canvasGroup;
	private bool initialized;
	private bool isOpen;
	private bool transitionRunning;

	/// <summary>
	/// Before its first Init a window counts as open when its object is active, as the scene holds
	/// it.
	/// </summary>
	public bool IsOpen
	{
		get { return initialized ? isOpen : gameObject.activeSelf; }
	}

	/// <summary>
	/// Runs from the first Open or Close unless called earlier. The base part runs once; overrides
	/// call it first.
	/// </summary>
	public virtual void Init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		isOpen = gameObject.activeSelf;

		canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		if (!isOpen)
		{
			canvasGroup.alpha = 0;
		}
		SetRaycasts(isOpen);
	}

	public virtual void Open(bool forced = false)
	{
		BeginOpen();

		if (forced)
		{
			canvasGroup.alpha = 1;
			EndTransition();
		}
		else
		{
			internalOpen();
		}
	}

	public virtual void Close(bool forced = false)
	{
		BeginClose();

		if (forced)
		{
			canvasGroup.alpha = 0;
			EndTransition();
		}
		else
		{
			internalClose();
		}
	}

	/// <summary>
	/// Marks the window open, switches its object on and runs OnBegun; the fade is internalOpen.
	/// </summary>
	protected void BeginOpen()
	{
		if (!initialized)
		{
			Init();
		}
		isOpen = true;
		SetRaycasts(true);
		gameObject.SetActive(true);

		OnBegun();
	}

	protected void internalOpen()
	{
		transitionRunning = true;
	}

	/// <summary>
	/// Marks the window closed and stops it taking input at once; the fade is internalClose.
	/// </summary>
	protected void BeginClose()
	{
		if (!initialized)
		{
			Init();
		}
		isOpen = false;
		SetRaycasts(false);
	}

	protected void internalClose()
	{
		transitionRunning = true;
	}

	/// <summary>
	/// Hooks for subclasses: OnBegun as opening starts (the object is already active), OnOpened and
	/// OnClosed when the fade has ended, or at once when forced.
	/// </summary>
	protected virtual void OnBegun()
	{
	}

	protected virtual void OnOpened()
	{
	}

	protected virtual void OnClosed()
	{
	}

	/// <summary>
	/// The fade runs from the current alpha, so a window reopened while closing turns back smoothly
	/// and only the hook of the last direction runs.
	/// </summary>
	protected virtual void Update()
	{
		if (transitionRunning)
		{
			float targetAlpha = isOpen ? 1 : 0;
			canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, targetAlpha, Time.deltaTime / transitionDuration);

			if (canvasGroup.alpha == targetAlpha)
			{
				EndTransition();
			}
		}
	}

	void EndTransition()
	{
		transitionRunning = false;

		if (isOpen)
		{
			OnOpened();
		}
		else
		{
			OnClosed();
		}
	}

	void SetRaycasts(bool value)
	{
		canvasGroup.blocksRaycasts = value;
		canvasGroup.interactable = value;
	}
}
