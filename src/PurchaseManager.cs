/*
 * Tracks one store purchase in progress (order id, product id, coins and price). When the store
 * reports success, it sends the receipt to Network for verification and records the order. Orders
 * and their receipts are kept in a dictionary and saved to PlayerPrefs under "UnHandledOrders" as
 * one flat comma-joined list of id,receipt pairs. The success handler reads CurrentOrderId and
 * CurrentPrice, so both must be set before the store answers. The success and failure handlers
 * both reset the order id to empty. LoadUnHandledOrders rebuilds the dictionary from the saved
 * string, and ClearUnHandledOrders empties both copies.
 */
using System.Collections.Generic;
using UnityEngine;

public class PurchaseManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, or by Instance, which creates a host GameObject when none exists yet.
    /// </summary>
    private static PurchaseManager _instance = null;

    private int _currentProductCoin;

    //购买的价格
    private int _currentPrice;

    /// <summary>
    /// Maps order id to receipt. Keys must be unique, because Dictionary.Add throws on a repeated
    /// id.
    /// </summary>
    private Dictionary<string, string> _unHandledOrders = new Dictionary<string, string>();

    private string _currentOrderId = string.Empty;
    private string _currentProductId = string.Empty;

    private PurchaseManager()
    {
    }

    public string CurrentOrderId
    {
        get { return _currentOrderId; }
        set { _currentOrderId = value; }
    }

    public string CurrentProductId
    {
        get { return _currentProductId; }
        set { _currentProductId = value; }
    }

    public int CurrentProductCoin
    {
        get { return _currentProductCoin; }
        set { _currentProductCoin = value; }
    }

    public static PurchaseManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // AddComponent runs Awake, which assigns this same component to _instance.
                _instance = new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
            }

            return _instance;
        }
    }

    public int CurrentPrice
    {
        get => _currentPrice;
        set => _currentPrice = value;
    }

    // Use this for initialization
    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
    }

    public void ProcessPurchaseSuccess(string receipt)
    {
        Debug.LogWarning(receipt);
        Debug.LogWarning("ProcessPurchase:" + PurchaseManager.Instance.CurrentOrderId);
        Network.Instance.OrderVerify(PurchaseManager.Instance.CurrentOrderId, receipt, Network.OrderVerifyCallback);

        Debug.LogWarning("PurchaseManager, OrderVerify:" + PurchaseManager.Instance.CurrentOrderId + ":" + PurchaseManager.Instance.CurrentPrice);
        // The price is multiplied by 100 before it is passed, so a CurrentPrice of 6 is reported
        // as 600.
        PurchaseManager.Instance.PurchaseSuccess(DeviceManager.Instance.DeviceId,
            PurchaseManager.Instance.CurrentOrderId, _currentPrice * 100);
        // Must run before the next line resets CurrentOrderId, because that id is the key stored
        // here.
        AddOrder(PurchaseManager.Instance.CurrentOrderId, receipt);
        PurchaseManager.Instance.CurrentOrderId = string.Empty;
        Network.Instance.ReportOrderEvent(18);

    }

    public void ProcessPurchaseFailed()
    {
        Debug.LogWarning("PurchaseManager, OnPurchaseFailed");
        PurchaseManager.Instance.CurrentOrderId = string.Empty;
    }

    public void AddOrder(string orderId, string receipt)
    {
        // Add throws ArgumentException if this order id is already in the dictionary, for example
        // after LoadUnHandledOrders has read it back.
        _unHandledOrders.Add(orderId, receipt);
        SaveUnHandledOrders();
    }

    public void SaveUnHandledOrders()
    {
        // The whole in-memory dictionary is appended to the string already stored; it does not
        // replace that string.
        string tmpOrders = PlayerPrefs.GetString("UnHandledOrders", string.Empty);
        if (tmpOrders != string.Empty)
        {
            tmpOrders += ",";
        }

        foreach (KeyValuePair<string, string> unHandledOrder in _unHandledOrders)
        {
            tmpOrders += unHandledOrder.Key;
            tmpOrders += ",";
            tmpOrders += unHandledOrder.Value;
            tmpOrders += ",";
        }

        // Drops the last comma. With nothing saved and one order "A" with receipt "R", the loop
        // builds "A,R," and "A,R" is stored.
        tmpOrders = tmpOrders.Substring(0, tmpOrders.Length - 1);
        PlayerPrefs.SetString("UnHandledOrders", tmpOrders);
    }

    public void HideLodingProgress()
    {
        WindowManager.Instance.HideLoadingProgress();
    }

    public void LoadUnHandledOrders()
    {
        string tmpOrders = PlayerPrefs.GetString("UnHandledOrders", string.Empty);
        if (tmpOrders == null || tmpOrders == string.Empty)
        {
            return;
        }

        // Tokens are paired by position (id, then receipt), so neither ids nor receipts may
        // contain a comma.
        string[] orders = tmpOrders.Split(',');
        for (int i = 0; i < orders.Length; i += 2)
        {
            _unHandledOrders.Add(orders[i], orders[i + 1]);
        }
    }

    public void ClearUnHandledOrders()
    {
        _unHandledOrders.Clear();
        // Clears the memory copy and the saved copy together so they stay in step.
        PlayerPrefs.SetString("UnHandledOrders", string.Empty);
    }

    public void PurchaseWithProductId(string productId)
    {
    }

    public void RestoreProduct()
    {
        // The spinner closes when the store answers.
        AppStore.RestoreTransactions(success => HideLodingProgress());
    }

    public void PurchaseSuccess(string deviceId, string orderId, int amount)
    {

        // Only writes the device id, order id and amount to the log.
        Debug.LogWarning("unity_PurchaseSuccess" + deviceId + ":" + orderId + ":" + amount);
    }

    public void RemoveadSuccess()
    {

    }
}
