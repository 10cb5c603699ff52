using UnityEngine;

/// <summary>
/// The popups' buttons. A press within half a second of the last one is ignored, through the shared
/// Main.lastButtonPress, as the notebook's buttons do. popup is the popup that the button closes or opens.
/// </summary>
public class PopupButton : MonoBehaviour {
	
	public GameObject popup;
	
	protected bool Pressed () {
		if (Time.timeSinceLevelLoad < Main.instance.lastButtonPress + 0.5f) {
			return false;
		}
		Main.instance.lastButtonPress = Time.timeSinceLevelLoad;
		SFX.instance.Click ();
		return true;
	}
	
	protected void Close () {
		Destroy (popup);
	}
}

public class CloseButton : PopupButton {
	
	void OnClick () {
		if (Pressed ()) {
			Close ();
		}
	}
}

// The notification question's answers: the choice is saved, then the popup closes.
public class NotificationButton : PopupButton {
	
	public bool disableNotifications;
	
	void OnClick () {
		if (Pressed ()) {
			Main.instance.notificationsDisabled = disableNotifications;
			Close ();
		}
	}
}

public class FreeEnergyButton : PopupButton {
	
	void OnClick () {
		if (Pressed ()) {
			Main.instance.RefillEnergy (110);
			Close ();
		}
	}
}

public class RegisterButton : PopupButton {
	
	void OnClick () {
		if (Pressed ()) {
			Main.instance.OpenRegistration ();
			Close ();
		}
	}
}

// Opens the cash menu, closing the popup it sits on, if any.
public class CashMenuButton : PopupButton {
	
	void OnClick () {
		if (Pressed ()) {
			Main.instance.OpenCashMenu ();
			Close ();
		}
	}
}

public class LocationButton : PopupButton {
	
	public int location;
	
	void OnClick () {
		if (Pressed ()) {
			Main.instance.EnterLocation (location);
		}
	}
}

/// <summary>
/// A store product, bought through the billing service. Only a paid answer calls Main's method named by
/// product (Buy20Energy, BuyMaxEnergy, BuyHintBooster or BuyEnergyBooster). A booster already owned shows
/// as owned and is not sold again.
/// </summary>
public class StoreButton : PopupButton {
	
	public string product;
	public bool booster;
	public ProductType productType;
	public UILabel label;
	
	void Start () {
		ShowIfOwned ();
	}
	
	void OnClick () {
		if (Pressed ()) {
			Billing.Purchase (product, Purchased);
		}
	}
	
	void Purchased (bool paid) {
		if (paid) {
			Main.instance.SendMessage (product);
			ShowIfOwned ();
		}
	}
	
	void ShowIfOwned () {
		if (booster && Main.instance.AlreadyPurchased (productType)) {
			label.text = "Owned";
			collider.enabled = false;
		}
	}
}

// The cash menu's entry for reopening a spent location: while some location is spent, buys product through the
// billing service, and only a paid answer shows its UnlockLocationPopup.
public class ReopenLocationButton : PopupButton {
	
	public string product;
	
	void OnClick () {
		if (Pressed () && popup != null && !Main.instance.AlreadyPurchased (ProductType.LOCATION_UNLOCK)) {
			Billing.Purchase (product, Purchased);
		}
	}
	
	void Purchased (bool paid) {
		if (paid) {
			popup.SetActive (true);
		}
	}
}

public class ShareAnswerButton : PopupButton {
	
	public bool share;
	
	void OnClick () {
		if (Pressed ()) {
			popup.GetComponent<FacebookSharePopup> ().Answer (share);
		}
	}
}
