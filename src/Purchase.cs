/*
 * Holds one store purchase record as plain settable properties, with a text form for logging.
 */
using Newtonsoft.Json;
using Melvator.Types;

public class Purchase
{
    public Purchase()
    {
    }

    public string packageName { get; set; }
    public string productId { get; set; }
    public long purchaseTime { get; set; }
    public string orderId { get; set; }
    public string developerPayload { get; set; }
    public int purchaseState { get; set; }
    public string purchaseToken { get; set; }

    public override string ToString()
    {
        // Lists all seven fields, including the token and payload, so any log of this string
        // carries them.
        return string.Format("Purchase: [ packageName: {0}, orderId: {1}, productId; {2}, payload: {3}, time: {4}, state: {5}, token: {6} ]", 
            packageName, orderId, productId, developerPayload, purchaseTime, purchaseState, purchaseToken);
    }
}
