/*
 * Dialog shown during a store purchase. Show stores a callback, opens the dialog and starts the
 * purchase, and the static PurchaseCompleted event later reports success and closes it.
 */
using System;
using Purchasing = UnityEngine.Purchasing;

public class PendingPurchaseDialog : Singleton<PendingPurchaseDialog>
{
    Action<bool> callback;

    protected void Awake()
    {
        Register();
        Market.PurchaseCompleted += OnPurchaseCompleted;
    }

    private void OnPurchaseCompleted(Purchasing.PurchaseFailureReason? failureReason)
    {
        // Acts only while this dialog is the key menu, so purchase results arriving at other times
        // are ignored.
        if (MenuController.Shared.KeyMenu.gameObject == gameObject)
        {
            if (callback != null)
            {
                callback(!failureReason.HasValue);
                callback = null;
            }

            MenuController.Shared.Hide(this);
        }
    }

    public void Show(Action purchaseInitiator, Action<bool> callback)
    {
        this.callback = callback;
        MenuController.Shared.Show(this);

        purchaseInitiator();
    }
}
