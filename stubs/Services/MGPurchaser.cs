// Stand-in for MGPurchaser, the game's in-app store: there is no store here, so a purchase is
// unpaid (onPaid never runs) unless a test marked that product paid with MarkPaid.
using System.Collections.Generic;

public class MGPurchaser
{
    public static MGPurchaser instance = new MGPurchaser();

    readonly HashSet<string> paid = new HashSet<string>();

    /// <summary>Tests only: the next BuyProduct of this product is paid.</summary>
    public void MarkPaid(string productId) => paid.Add(productId);

    /// <summary>Runs onPaid only for a product marked paid (one purchase per mark).</summary>
    public void BuyProduct(string productId, System.Action onPaid)
    {
        if (paid.Remove(productId)) onPaid?.Invoke();
    }
}
