/*
 * Registers each character and launcher except the random ones as a non-consumable store product
 * named by prefix and identifier, then initializes Unity Purchasing with itself as listener. Until
 * OnInitialized stores the controller, ProductInformation gives null and BuyProductID does
 * nothing. ProcessPurchase reads the item back from the product id's prefix and number, unlocks it
 * in GameData and reports the purchase complete. Initialization and purchase failures are only
 * logged.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Persistent singleton selling every character ("char<id>") and launcher ("launcher<id>"); a
/// completed purchase unlocks the item in GameData, a failed one leaves it locked.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
	public static IAPManager instance { get; private set; }

	private IStoreController mController;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		AddProducts(builder, UnlockableData.UnlockableItemType.Character, "char");
		AddProducts(builder, UnlockableData.UnlockableItemType.Launcher, "launcher");
		UnityPurchasing.Initialize(this, builder);
	}

	private void AddProducts(ConfigurationBuilder builder, UnlockableData.UnlockableItemType type, string prefix)
	{
		// Rarity -1 with includeUnlocked true lists every item of the type, the random item with
		// identifier -1 among them, which the check below leaves out.
		foreach(UnlockableData.UnlockableItem item in UnlockableData.instance.UnlockablesWithRarity(-1, type, true))
		{
			if(item.identifier >= 0)
			{
				builder.AddProduct(prefix + item.identifier, ProductType.NonConsumable);
			}
		}
	}

	/// <summary>
	/// Null until the store is initialized or when it has no such product.
	/// </summary>
	public ProductMetadata ProductInformation(string id)
	{
		Product product = mController == null ? null : mController.products.WithID(id);
		return product == null ? null : product.metadata;
	}

	public void BuyProductID(string id)
	{
		if(mController != null)
		{
			mController.InitiatePurchase(id);
		}
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		mController = controller;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("Store initialization failed: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		string id = e.purchasedProduct.definition.id;
		if(id.StartsWith("char"))
		{
			// For "char7", parsing the text after the four-letter prefix gives 7; any id not
			// starting with "char" is read as a launcher id.
			GameData.instance.UnlockCharacter(int.Parse(id.Substring("char".Length)));
		}
		else
		{
			GameData.instance.UnlockLauncher(int.Parse(id.Substring("launcher".Length)));
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
	{
		Debug.Log("Purchase failed: " + product.definition.id + " (" + reason + ")");
	}
}
