/*
 * Wraps one Rewired player as an input source and turns named actions into per-frame press flags,
 * held flags, a 2D stick and a timed rumble. The direction and button flags read the player
 * directly. The skill buttons and Stick switch to Unity mouse input whenever UseMouse is set.
 * Outside the editor, Confirm and Cancel swap on the Switch platform. After Vibrate starts a
 * rumble, the owner must call Update every frame so the rumble is turned off when its timer runs
 * out.
 */
using System;
using Rewired;
using UnityEngine;

public class garterexInputDevice
{
	/// <summary>
	/// Only num is used; it picks the Rewired player that every property reads.
	/// </summary>
	public garterexInputDevice(int num, Transform rotate, Transform moveVector)
	{
		this.player = ReInput.players.GetPlayer(num);
	}

	public bool OnLeft
	{
		get
		{
			// Negative side of the Horizontal axis pressed this frame; OnRight, OnUp and OnDown
			// follow the same pattern using the positive side or the Vertical axis.
			return this.player.GetNegativeButtonDown("Horizontal");
		}
	}

	public bool OnRight
	{
		get
		{
			return this.player.GetButtonDown("Horizontal");
		}
	}

	public bool OnUp
	{
		get
		{
			return this.player.GetButtonDown("Vertical");
		}
	}

	public bool OnDown
	{
		get
		{
			return this.player.GetNegativeButtonDown("Vertical");
		}
	}

	public bool AnyDirection
	{
		get
		{
			return this.OnUp || this.OnDown || this.OnLeft || this.OnRight;
		}
	}

	public bool OnConfirm
	{
		get
		{
			// The editor always uses the unswapped mapping, whatever platform is configured.
			if (Application.isEditor)
			{
				return this.player.GetButtonDown("Confirm");
			}
			garterexMultiPlatformManager.Platform currentPlatform = garterexMultiPlatformManager.CurrentPlatform;
			// Steam and WeGame read Confirm as Confirm, Switch reads the Cancel action instead so
			// the two buttons trade roles, and any other platform throws.
			if (currentPlatform != garterexMultiPlatformManager.Platform.Steam && currentPlatform != garterexMultiPlatformManager.Platform.WeGame)
			{
				if (currentPlatform != garterexMultiPlatformManager.Platform.Switch)
				{
					throw new ArgumentOutOfRangeException();
				}
				return this.player.GetButtonDown("Cancel");
			}
			else
			{
				return this.player.GetButtonDown("Confirm");
			}
		}
	}

	public bool OnCancel
	{
		get
		{
			if (Application.isEditor)
			{
				return this.player.GetButtonDown("Cancel");
			}
			garterexMultiPlatformManager.Platform currentPlatform = garterexMultiPlatformManager.CurrentPlatform;
			if (currentPlatform != garterexMultiPlatformManager.Platform.Steam && currentPlatform != garterexMultiPlatformManager.Platform.WeGame)
			{
				if (currentPlatform != garterexMultiPlatformManager.Platform.Switch)
				{
					throw new ArgumentOutOfRangeException();
				}
				// Mirror of OnConfirm: on Switch a cancel press comes from the Confirm action.
				return this.player.GetButtonDown("Confirm");
			}
			else
			{
				return this.player.GetButtonDown("Cancel");
			}
		}
	}

	public bool OnSa
	{
		get
		{
			// With the mouse, the right button (index 1) stands in for Confirm; OnUlt and
			// OnUltStay use the middle button (index 2) in place of Cancel.
			if (this.UseMouse)
			{
				return Input.GetMouseButtonDown(1);
			}
			return this.player.GetButtonDown("Confirm");
		}
	}

	public bool OnSaStay
	{
		get
		{
			if (this.UseMouse)
			{
				return Input.GetMouseButton(1);
			}
			return this.player.GetButton("Confirm");
		}
	}

	public bool OnUlt
	{
		get
		{
			if (this.UseMouse)
			{
				return Input.GetMouseButtonDown(2);
			}
			return this.player.GetButtonDown("Cancel");
		}
	}

	public bool OnUltStay
	{
		get
		{
			if (this.UseMouse)
			{
				return Input.GetMouseButton(2);
			}
			return this.player.GetButton("Cancel");
		}
	}

	public Vector2 Stick
	{
		get
		{
			if (this.UseMouse)
			{
				// Mouse aiming is read only while the left button is held; otherwise the stick is
				// zero.
				if (Input.GetMouseButton(0))
				{
					Vector2 originOnScreen = garterexBattleCamera.Instance.WorldToScreenPoint(this.StickOrigin);
					// This is a raw pixel offset from StickOrigin's screen position and is not
					// normalized: a cursor 30 px right of and 40 px above the origin gives (30,
					// 40) with length 50, while the gamepad branch returns a vector of length 1 or
					// zero.
					return new Vector2(Input.mousePosition.x - originOnScreen.x, Input.mousePosition.y - originOnScreen.y);
				}
				return Vector2.zero;
			}
			else
			{
				return this.player.GetAxis2D("Horizontal", "Vertical").normalized;
			}
		}
	}

	public bool OnCommand
	{
		get
		{
			return this.player.GetButtonDown("Command");
		}
	}

	public bool AnyButtonDown
	{
		get
		{
			return this.player.GetAnyButtonDown();
		}
	}

	public bool Any
	{
		get
		{
			return this.AnyDirection || this.AnyButtonDown;
		}
	}

	public void SetControllersEnabled(bool value)
	{
		foreach (Controller controller in this.player.controllers.Controllers)
		{
			controller.enabled = value;
		}
	}

	public void Vibrate(float strength)
	{
		this.isVibrating = true;
		// Mathf.Lerp clamps strength to 0..1, so a rumble lasts 0.09 to 0.27 seconds; a strength
		// of 0.5 gives 0.18 s. Calling this again restarts the timer.
		this.vibrationTimeLeft = Mathf.Lerp(0.09f, 0.27f, strength);
		garterexMultiPlatformManager.SetControllerVibration(this.player, true);
	}

	public void Update()
	{
		if (this.isVibrating)
		{
			// Counts down by frame time and switches vibration off on the first frame the
			// remaining time reaches zero or below.
			this.vibrationTimeLeft -= Time.deltaTime;
			if (this.vibrationTimeLeft <= 0f)
			{
				this.isVibrating = false;
				garterexMultiPlatformManager.SetControllerVibration(this.player, false);
			}
		}
	}

	public int Id
	{
		get
		{
			return this.player.id;
		}
	}

	public bool UseMouse;

	public Vector2 StickOrigin;

	private Player player;

	private bool isVibrating;

	private float vibrationTimeLeft;
}
