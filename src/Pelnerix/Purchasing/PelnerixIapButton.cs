/*
 * Drives real-money purchases through Unity IAP, with a game server order placed around each store
 * transaction. A single store manager registers every product key, receives all store callbacks
 * and routes them to the enabled buttons whose ProductId matches. A click first creates a server
 * order, keeping its id. It then starts the store purchase; the store's receipt is sent back to
 * the server with that id for validation. Purchases that arrive while no button is enabled are
 * treated as restores and grant the article's items directly. Apple promotional purchases are held
 * until initialisation and the main scene are ready.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.adjust.sdk;
using Com.Pelnerix.Haapi.Swagger.Model;
using IO.Swagger.Api;
using JetBrains.Annotations;
using Newtonsoft.Json;
using RestSharp.Authenticators.OAuth.Extensions;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Pelnerix.Purchasing
{
	[RequireComponent(typeof(Button))]
	public class PelnerixIapButton : MonoBehaviour
	{
		/// <summary>
		/// Shared listener for Unity IAP; its static Instance is the one registered with
		/// UnityPurchasing, so store events reach every button through it.
		/// </summary>
		public class PelnerixIapButtonStoreManager : IStoreListener
		{
			public const string StarterPackKey = "com.pelnerix.dofuspets.starterpack";
			public const string MasterPackKey = "com.pelnerix.dofuspets.masterpack";
			public const string MasterPack2Key = "com.pelnerix.dofuspets.masterpack2";

			public const string VacancesPackKey = "com.pelnerix.dofuspets.vacances";
			public const string WakfuSeriePackKey = "com.pelnerix.dofuspets.wakfuseriepack";
			public const string EcaflipPackKey = "com.pelnerix.dofuspets.ecaflippack";
			public const string EnutrofPackKey = "com.pelnerix.dofuspets.enutrofpack";
			public const string HalouinePackKey = "com.pelnerix.dofuspets.halouinepack";
			public const string NowelPackKey = "com.pelnerix.dofuspets.nowelpack";
			public const string BallotinPackKey = "com.pelnerix.dofuspets.ballotinpack";

			public const string GondolaNoneFormat = "com.pelnerix.dofuspets.gondola.none.{0}";
			public const string GondolaNormalFormat = "com.pelnerix.dofuspets.gondola.normal.{0}";
			public const string GondolaGorgeousFormat = "com.pelnerix.dofuspets.gondola.gorgeous.{0}";
			public const string GondolaEvilFormat = "com.pelnerix.dofuspets.gondola.evil.{0}";
			public const string GondolaDirtyFormat = "com.pelnerix.dofuspets.gondola.dirty.{0}";
			public const string GondolaFatFormat = "com.pelnerix.dofuspets.gondola.fat.{0}";
			public const string GondolaReflectionFormat = "com.pelnerix.dofuspets.gondola.reflection.{0}";

			public const string IncubatorSlotKey = "com.pelnerix.dofuspets.incubatorslot";



			/// <summary>
			/// Buttons add themselves here while enabled; ProcessPurchase treats an empty list as a
			/// restore.
			/// </summary>
			private readonly List<PelnerixIapButton> _activeButtons = new List<PelnerixIapButton>();
			public IStoreController Controller;
			public IExtensionProvider Extensions;
			public IAppleExtensions AppleExtensions;
			public static readonly PelnerixIapButtonStoreManager Instance = new PelnerixIapButtonStoreManager();


			/// <summary>
			/// Callbacks queued by Initialize; it is raised on success and on failure alike, so
			/// waiters always resume.
			/// </summary>
			private event Action OnInitializedEvent;

			/// <summary>
			/// An already initialised store runs the callback at once. Otherwise the callback is
			/// queued, and every product key is registered as consumable before
			/// UnityPurchasing.Initialize is called.
			/// </summary>
			public void Initialize(Action callback)
			{
				if (IsInitialized())
				{
					callback();
					return;
				}
				OnInitializedEvent += callback;

				var module = StandardPurchasingModule.Instance();
				module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;

				var builder = ConfigurationBuilder.Instance(module);
				builder.AddProduct(StarterPackKey, ProductType.Consumable);
				builder.AddProduct(MasterPackKey, ProductType.Consumable);
				builder.AddProduct(MasterPack2Key, ProductType.Consumable);
				builder.AddProduct(VacancesPackKey, ProductType.Consumable);
                builder.AddProduct(WakfuSeriePackKey, ProductType.Consumable);
                builder.AddProduct(EcaflipPackKey, ProductType.Consumable);
                builder.AddProduct(EnutrofPackKey, ProductType.Consumable);
                builder.AddProduct(HalouinePackKey, ProductType.Consumable);
                builder.AddProduct(NowelPackKey, ProductType.Consumable);
                builder.AddProduct(BallotinPackKey, ProductType.Consumable);

                builder.AddProduct(IncubatorSlotKey, ProductType.Consumable);

				// Runs for ids 1 to 12, so seven gondola formats give 84 product keys.
				for (int i = 1; i < 13; i++)
				{
					builder.AddProduct(FormatGondolaKey(GondolaNoneFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaNormalFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaGorgeousFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaEvilFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaDirtyFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaFatFormat, i), ProductType.Consumable);
					builder.AddProduct(FormatGondolaKey(GondolaReflectionFormat, i), ProductType.Consumable);
				}

				// Adds each distinct non-empty StoreKey from the item catalogue, so items sharing
				// a key register it once.
				ItemManager.Instance.ItemsInfos.Values
					.Where(item => !string.IsNullOrEmpty(item.StoreKey))
					.Select(item => item.StoreKey)
					.Distinct()
					.ForEach(key => builder.AddProduct(key, ProductType.Consumable));

				// The interceptor holds Apple promotional purchases until
				// ContinuePromotionalPurchases is called, which PurchaseProduct does for
				// promotional buttons.
				builder.Configure<IAppleConfiguration>().SetApplePromotionalPurchaseInterceptorCallback(OnPromotionalPurchase);

				UnityPurchasing.Initialize(this, builder);
			}

			/// <summary>
			/// Pads the id to two digits except for 3: 1 gives "01", 12 gives "12", but 3 gives
			/// "3".
			/// </summary>
			public static string FormatGondolaKey(string keyFormat, int id)
			{
				return string.Format(keyFormat, id.ToString(id == 3 ? "0" : "00"));
			}

			/// <summary>
			/// True only after OnInitialized has stored both objects; a failed initialisation
			/// leaves it false.
			/// </summary>
			public bool IsInitialized()
			{
				return Controller != null && Extensions != null;
			}

			/// <summary>
			/// Returns null until the store has initialised.
			/// </summary>
			public Product GetProduct(string productId)
			{
				return Controller != null ? Controller.products.WithID(productId) : null;
			}

			public void AddButton(PelnerixIapButton button)
			{
				_activeButtons.Add(button);
			}

			public void RemoveButton(PelnerixIapButton button)
			{
				_activeButtons.Remove(button);
			}

			public void Purchase(string productId)
			{
				//If Purchasing has been initialized ...
				if (Controller != null)
				{
					//.. buy the product using its productId
					Controller.InitiatePurchase(productId);
				}
				else
				{
					Debug.LogError("Purchase failed because Purchasing was not initialized correctly");
				}
			}


			/// <summary>
			/// Marks every purchasable product as visible in the Apple store promotion before
			/// publishing the controller.
			/// </summary>
			public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
			{
				//Cache Extension and Controllers
				AppleExtensions = extensions.GetExtension<IAppleExtensions>();

				foreach (var product in controller.products.all)
				{
					if (product.availableToPurchase)
					{
						AppleExtensions.SetStorePromotionVisibility(product, AppleStorePromotionVisibility.Show);
					}
				}

				// Assigned only after the promotion loop, so IsInitialized and WaitForInit see the
				// store as ready only once setup is done.
				Controller = controller;
				Extensions = extensions;
				if (OnInitializedEvent != null)
				{
					OnInitializedEvent();
				}
			}

			public void OnInitializeFailed(InitializationFailureReason error)
			{
				//Purchasing has failed to initialize for one reason or another
				Debug.LogError($"Purchasing failed to initialize. Reason: {error}");
				if (OnInitializedEvent != null)
				{
					OnInitializedEvent();
				}
			}

			/// <summary>
			/// Called by the store for each purchase to finish. With no enabled buttons the
			/// purchase is handled as a restore and always reported Complete.
			/// </summary>
			public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
			{
				if (_activeButtons.IsEmpty())
				{
					// First throws if no shop article has this product key.
					ShopArticle article = ShopPackManager.Instance.ShopArticles.First(a => a.Key == e.purchasedProduct.definition.id);
					// Looks for a background item from this article that the user already owns;
					// owning one means the pack was already granted.
					ItemInfo itemArticles = article.References
						.SelectMany(r => r.ReferenceGameaction.Definition.Actions)
						.Where(a => a.Type == "DofusPetsItem")
						.Select(a => a.ItemId.GetValueOrDefault())
						.Select(itemId => ItemManager.Instance.ItemsInfos[(int)itemId])
						.Where(item => item.ItemType == ItemType.Background)
						.FirstOrDefault(item => Inventory.Instance.HasItem(item.ItemId));

					// Nothing owned yet: every DofusPetsItem action is added with its quantity,
					// missing ids or quantities becoming 0, and a restore message is shown.
					if (itemArticles == null)
					{
						article.References
							.SelectMany(r => r.ReferenceGameaction.Definition.Actions)
							.Where(a => a.Type == "DofusPetsItem")
							.ForEach(a => Inventory.Instance.AddItem((int)a.ItemId.GetValueOrDefault(), (int)a.Quantity.GetValueOrDefault()));

						UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);

						complete.Message.text = TranslationBase.Instance.GetTranslationFor("RestoreComplete", article.Name);
						complete.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), null);

						complete.ScrollIn();
					}

					return PurchaseProcessingResult.Complete;
				}

				// Lazy query: only the first enabled button with a matching ProductId runs
				// PurchaseComplete. If none match, the enum's default value is returned.
				return _activeButtons
					.Where(button => button.ProductId == e.purchasedProduct.definition.id)
					.Select(button => button.PurchaseComplete(e))
					.FirstOrDefault();
			}

			/// <summary>
			/// Unlike ProcessPurchase, every matching enabled button is told of the failure.
			/// </summary>
			public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
			{
				foreach (PelnerixIapButton button in _activeButtons)
				{
					if (button.ProductId == product.definition.id)
					{
						button.PurchaseFailed(product, reason);
					}
				}
			}

			/// <summary>
			/// Invoked by the Apple interceptor; a coroutine on MainThread does the waiting.
			/// </summary>
			private void OnPromotionalPurchase(Product product)
			{
				Debug.Log("Attempted promotional purchase: " + product.definition.id);
				MainThread.Instance.StartCoroutine(WaitForInit(product));
			}

			/// <summary>
			/// Waits for the store, shows a pending message, then waits until a MainScene exists
			/// before opening the promotional gift dialog for the product.
			/// </summary>
			private IEnumerator WaitForInit(Product product)
			{
				yield return new WaitUntil(IsInitialized);
				UiMessageBoxController box = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
				box.Message.text = TranslationBase.Instance.GetTranslationFor("PromotionalPurchasePending", product.metadata.localizedTitle);
				box.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), null);
				box.ScrollIn();
				yield return new WaitUntil(() => Object.FindObjectOfType<MainScene>() != null);
				PromotionalGiftDialog promo = Object.Instantiate(GameHandler.Instance.PromoGiftPrefab);
				promo.InitIAP(product.definition.id);
			}
		}

		/// <summary>
		/// Shape of a Unity IAP receipt; only Payload is forwarded to the server.
		/// </summary>
		public class ReceiptModel
		{
			public string Store;
			public string TransactionID;
			public string Payload;
		}

		/// <summary>
		/// Translation key for the message shown after server validation succeeds.
		/// </summary>
		public string OnPurchaseCompleteText = "GIFT_SENT";
		public Action OnPurchaseSuccess;
		/// <summary>
		/// If set, a click passes PurchaseProduct to it as a continuation, so it can gate or delay
		/// the purchase.
		/// </summary>
		public Action<Action> PrePurchaseAction;

		[HideInInspector] [CanBeNull] public ShopArticle Article;

		[HideInInspector] public string ProductId;
		/// <summary>
		/// Makes a successful server order resume a held Apple promotional purchase instead of
		/// starting a new one.
		/// </summary>
		[HideInInspector] public bool PromotionalButton;

		/// <summary>
		/// Server order id from ShopBuy, read later by PurchaseComplete when the receipt arrives.
		/// </summary>
		private long _orderId;
		/// <summary>
		/// Loading overlay kept from the click until validation ends or an error or failure message
		/// appears.
		/// </summary>
		private GameObject _loadingCanvas;

		private void Start()
		{
			Button button = GetComponent<Button>();
			if (button)
			{
				button.onClick.AddListener(OnClic);
			}
			if (string.IsNullOrEmpty(ProductId))
			{
				Debug.LogError("PelnerixIapButton productId is empty");
			}
		}

		/// <summary>
		/// Registration follows enabled state, so disabled buttons get no store callbacks.
		/// </summary>
		private void OnEnable()
		{
			PelnerixIapButtonStoreManager.Instance.AddButton(this);
		}

		private void OnDisable()
		{
			PelnerixIapButtonStoreManager.Instance.RemoveButton(this);
		}

		private void OnClic()
		{
			if (PrePurchaseAction != null)
			{
				PrePurchaseAction(PurchaseProduct);
			}
			else
			{
				PurchaseProduct();
			}
		}

		/// <summary>
		/// Places a server order for one unit of Article at the store's local price and currency.
		/// Only when it succeeds does the store transaction start, so _orderId is set before any
		/// receipt arrives.
		/// </summary>
		private void PurchaseProduct()
		{
			Debug.Log("PelnerixIapButton.PurchaseProduct() with product ID: " + ProductId);
			_loadingCanvas = Instantiate(GameHandler.Instance.GenericLoadingCanvas);

			Product product = PelnerixIapButtonStoreManager.Instance.GetProduct(ProductId);

			// Relies on Article being set and the product being found in the store.
			PelnerixApi.Instance.ShopBuy(Article.Id.GetValueOrDefault(), 1, (float?)(float)product.metadata.localizedPrice,
					product.metadata.isoCurrencyCode)
				.OnSuccess(result =>
				{
					_orderId = result.Data.OrderId.GetValueOrDefault();
					if (PromotionalButton)
					{
						Debug.LogWarning("Continuing promotional purchase");
						PelnerixIapButtonStoreManager.Instance.AppleExtensions.ContinuePromotionalPurchases();
					}
					else
					{
						PelnerixIapButtonStoreManager.Instance.Purchase(ProductId);
					}
				})
				.OnError(e =>
				{
					Debug.LogWarning("PelnerixIapButton.PurchaseProduct() with product ID: " + e.ErrorCode);
					Destroy(_loadingCanvas);
					UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
					complete.Message.text = TranslationBase.Instance.GetTranslationFor("ActionError") + " (" + e.ErrorCode + ")";
					complete.SetDefaultButton(UiMessageBoxController.Color.Red, "OK", null);
					complete.ScrollIn();
				})
				.Call();
		}

		/// <summary>
		/// Takes the Payload from the store receipt and sends it with _orderId for server
		/// validation. Complete is returned at once, without waiting for the server reply.
		/// </summary>
		private PurchaseProcessingResult PurchaseComplete(PurchaseEventArgs args)
		{
			Debug.Log($"PelnerixIapButton.ProcessPurchase(PurchaseEventArgs {args} - {args.purchasedProduct.definition.id})");
			string receipt = args.purchasedProduct.receipt;
			string jsonPayload = JsonConvert.DeserializeObject<ReceiptModel>(receipt).Payload;
			Debug.Log("Validate order / receipt : " + _orderId + " / " + receipt);
			PelnerixApi.Instance.MobileValidateOrder(jsonPayload, _orderId)
				.OnSuccess(result =>
				{
					Product product = PelnerixIapButtonStoreManager.Instance.GetProduct(ProductId);
					// Strips the common key prefix, e.g. "com.pelnerix.dofuspets.starterpack"
					// becomes "starterpack", to pick the Adjust token.
					string token = GetAdjustTokenForArticle(Article.Key.Replace("com.pelnerix.dofuspets.", string.Empty));
					Debug.Log("Adjust with token : " + token);
					if (token != null)
					{
						Debug.Log("price : " + System.Convert.ToDouble(Article.Price) + " / currency : " + Article.Currency);
						AdjustEvent adjustEvent = new AdjustEvent(token);
						// Revenue is reported in the store's localized price and currency, not
						// Article.Price.
						adjustEvent.setRevenue((double)product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
						com.adjust.sdk.Adjust.trackEvent(adjustEvent);
					}
					Debug.Log($"PelnerixIapButton.ProcessPurchase Success : {result.Data.OrderId}");
					Destroy(_loadingCanvas);
					UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
					complete.Message.text = TranslationBase.Instance.GetTranslationFor(OnPurchaseCompleteText);
					complete.AddButton(UiMessageBoxController.Color.Green, TranslationBase.Instance.GetTranslationFor("OK"), null);
					complete.ScrollIn();
					// Runs only after the server accepts the order, never on validation errors.
					if (OnPurchaseSuccess != null)
					{
						OnPurchaseSuccess();
					}
				})
				.OnError(e =>
				{
					Debug.LogWarning("PelnerixIapButton.PurchaseProduct() with product ID: " + e.ErrorCode);
					Destroy(_loadingCanvas);
					UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
					complete.Message.text = TranslationBase.Instance.GetTranslationFor("ActionError") + " (" + e.ErrorCode + ")";
					complete.SetDefaultButton(UiMessageBoxController.Color.Red, "OK", null);
					complete.ScrollIn();
				})
				.Call();
			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// Maps a stripped article name to its Adjust event token; unlisted names give null, and
		/// then no revenue event is sent.
		/// </summary>
		private string GetAdjustTokenForArticle(string name)
		{
			switch (name)
			{
				case "gempack":
					return "ADJUST_TOKEN_GEMPACK";
				case "gempack2":
					return "ADJUST_TOKEN_GEMPACK2";
				case "gempack3":
					return "ADJUST_TOKEN_GEMPACK3";
				case "gempack5":
					return "ADJUST_TOKEN_GEMPACK5";
				case "gempack6":
					return "ADJUST_TOKEN_GEMPACK6";
				case "gempack7":
					return "ADJUST_TOKEN_GEMPACK7";
				case "vacances":
					return "ADJUST_TOKEN_VACANCES";
				case "masterpack":
					return "ADJUST_TOKEN_MASTERPACK";
				case "starterpack":
					return "ADJUST_TOKEN_STARTERPACK";
				default:
					return null;
			}
		}

		/// <summary>
		/// Removes the loading overlay and shows the failure reason, both as its value and as its
		/// enum name.
		/// </summary>
		private void PurchaseFailed(Product product, PurchaseFailureReason reason)
		{
			Debug.Log(string.Format("PelnerixIapButton.OnPurchaseFailed(Product {0}, PurchaseFailureReason {1})", product, reason));
			Destroy(_loadingCanvas);
			UiMessageBoxController complete = MessageBox2.Instance.Create(MessageBox2.BoxType.Default);
			complete.Message.text = TranslationBase.Instance.GetTranslationFor("ActionError") + " : " + reason + " : " + Enum.GetName(typeof(PurchaseFailureReason), reason);
			complete.SetDefaultButton(UiMessageBoxController.Color.Red, "OK", null);
			complete.ScrollIn();
		}
	}
}
