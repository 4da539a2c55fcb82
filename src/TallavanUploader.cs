/*
 * Connects the plugin to a remote REST API and sends its requests. Reconnect builds the
 * RestClient, logs in for a bearer token, resolves the location id by name and starts a timer that
 * drains the local transaction queue. Most calls go through DirectRequest, which renews the token
 * when it is near expiry, retries up to the configured count and returns null or a fallback
 * response when it fails. The token expiry, LocationID and the client are shared state that
 * Reconnect must set before the other calls can work. The request classes carry the command, the
 * HTTP method and the JSON body or query parameters for each call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using RestSharp;
using RestSharp.Authenticators;
using Resto.Front.Api.DalneNix.Properties;
using Resto.Front.Api.DalneNix.Sql;

namespace Resto.Front.Api.DalneNix {
#region Uploader
	sealed internal class Types<TEnum>
	{
		public TEnum Id { get; set; } //Enum
		public string Name { get; set; }
	}

	public class TallavanUploader : IDisposable
	{
		private readonly object lockQueue = new object();
		private RestClient restClient;
		/// <summary>
		/// UTC expiry of the bearer token. It stays at DateTime.MinValue until a login succeeds, so
		/// the first DirectRequest without isLogin forces a login.
		/// </summary>
		private DateTime TokenExpires;
		private JwtAuthenticator jwtAuthenticator;
		private string Token;
		/// <summary>
		/// Filled by GetLocationId during Reconnect and copied into refund, withdraw, reservation,
		/// basket and transaction requests. It is null when no location name matches.
		/// </summary>
		public string LocationID;
		private string EndPoint;
		/// <summary>
		/// Drives SendToTallavanQueue. It is replaced on every Reconnect and paused while a queue
		/// pass runs.
		/// </summary>
		private volatile Timer sendQueueTimer;

		public TallavanUploader()
		{
		}

		public bool Reconnect()
		{
			// Set up API Client
			EndPoint = Settings.Default.EndPoint + (Settings.Default.EndPoint.EndsWith("/") ? "" : "/") + "{path}";

			var isConnect = false;

			// A fresh authenticator and client are built before Login, because Login stores the
			// token on this authenticator and sends through this client.
			jwtAuthenticator = new JwtAuthenticator(PluginHelpers.PluginName);

			restClient = new RestClient(EndPoint);
			restClient.ThrowOnAnyError = false;
			restClient.ThrowOnDeserializationError = false;
			restClient.Encoding = Encoding.UTF8;
			// ConnectionTimeout is in seconds and RestSharp expects milliseconds, so a setting of
			// 30 gives 30000.
			restClient.Timeout = Settings.Default.ConnectionTimeout * 1000;
			restClient.UserAgent = PluginHelpers.PluginName;
			// Bypass any potentially cached responses
			restClient.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);

			// Use JSON Web Token for just this request
			restClient.Authenticator = jwtAuthenticator;

			restClient.AddDefaultHeader("Content-Type", "application/json");
			// Perform normal Basic Auth to retrieve a JWT ‘Token’.
			if (Login(true))
			{
				if (this.GetLocationId())
				{
					isConnect = true;
				}
				else
				{
					PluginContext.Log.Error("Connection established, but data not received.");
				}
			}
			else
			{
				PluginContext.Log.Error("Connection not established.");
			}
			
			if (isConnect)
			{
				PluginContext.Operations.AddNotificationMessage(Resources.Language.TallavanUploader_Login_ConnectionEstablished, PluginHelpers.PluginName, TimeSpan.FromSeconds(20));
			}
			else
			{
				PluginContext.Operations.AddErrorMessage(Resources.Language.TallavanUploader_Login_NoConnection, PluginHelpers.PluginName, TimeSpan.FromSeconds(20));
			}

			// The old timer is disposed so that repeated Reconnects never leave two senders
			// running. The new one starts whether or not the connection succeeded, so queued items
			// keep being attempted and expire through MaxLiveTime while offline.
			this.sendQueueTimer?.Dispose();
			this.sendQueueTimer = new Timer(SendToTallavanQueue, null, TimeSpan.FromSeconds(15.48), TimeSpan.FromSeconds(15.48));

			return isConnect;
		}

		private void SendToTallavanQueue(object state)
		{
			// This is checked before the lock is taken, so an empty queue costs one storage call
			// and leaves the timer's schedule as it is.
			if (!PluginHelpers.QueueStorage.OperationsExist()) return;

			PluginContext.Log.Info("Uploader.SendToTallavanQueue started.");

			// If a pass is still running when the timer fires again, the new callback returns at
			// once instead of waiting.
			if (!Monitor.TryEnter(lockQueue)) return;

			try
			{
				// The timer is stopped for the whole pass, because each item can take several
				// retries with sleeps. The finally block restarts it with a full 15.48 second
				// delay.
				sendQueueTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

				foreach (Sql.Queue item in PluginHelpers.QueueStorage.GetQueue())
				{
					// Each queued item holds an ApiTransactionPostRequest as UTF-8 JSON.
					var transactionPostRequest = JsonConvert.DeserializeObject<ApiTransactionPostRequest>(Encoding.UTF8.GetString(item.Data.ToArray()));

					var result = this.PostTransaction(transactionPostRequest);

					// Item1 is null only when PostTransaction received no answer at all.
					// Any answer, success or error, ends the item's life in the queue, so a
					// rejected transaction is logged and dropped, not resent.
					if (result.Item1 != null)
					{
						//Есть ответ
						if (!result.Item1.Value) //если ошибка
						{
							PluginContext.Log.Error($"Uploader.SendToTallavanQueue :: Operation not completed. Error : {result.Item2}");
						}
						else
						{
							PluginContext.Log.Info($"Uploader.SendToTallavanQueue :: Operation completed.");
						}

						PluginHelpers.QueueStorage.DeleteFromQueue(item);

					}
					else if (DateTime.Now >= item.DateTime.AddHours(Settings.Default.MaxLiveTime))
					{
						//Нет ответа и пришло время ответа
						PluginContext.Log.Error($"Uploader.SendToTallavanQueue :: Operation has been deleted by timeout.");
						// MaxLiveTime is in hours. With a value of 24, an item queued at 10:00 is
						// dropped by the first unanswered attempt at or after 10:00 the next day;
						// before that it stays for the next pass.
						PluginHelpers.QueueStorage.DeleteFromQueue(item);
					}

				}
			}
			finally
			{
				// The lock is released before the restart, and the finally block runs both steps
				// even when a step of the pass throws.
				Monitor.Exit(lockQueue);
				sendQueueTimer.Change(TimeSpan.FromSeconds(15.48), TimeSpan.FromSeconds(15.48));
			}

			PluginContext.Log.Info("Uploader.SendToTallavanQueue finished.");
		}

		internal ApiGiftCardRefundResponse GiftCardRefund(ApiGiftCardRefundRequest request)
		{
			// GiftCardRefund and GiftCardWithdraw stamp LocationID on the request before sending.
			// The result is null when no answer arrives, or DirectRequest's fallback instance when
			// the answer cannot be parsed.
			request.LocationId = this.LocationID;
			PluginContext.Log.Debug("Uploader.GiftCardRefund :: started.");
			var response = this.DirectRequest<ApiGiftCardRefundRequest, ApiGiftCardRefundResponse>(request);

			PluginContext.Log.Debug("Uploader.GiftCardRefund :: finished.");
			return response;
		}

		internal ApiGiftCardWithdrawResponse GiftCardWithdraw(ApiGiftCardWithdrawRequest request)
		{
			request.LocationId = this.LocationID;
			PluginContext.Log.Debug("Uploader.GiftCardWithdraw :: started.");
			var response = this.DirectRequest<ApiGiftCardWithdrawRequest, ApiGiftCardWithdrawResponse>(request);

			PluginContext.Log.Debug("Uploader.GiftCardWithdraw :: finished.");
			return response;
		}

		internal ApiGiftCardGetResponse GetGiftCard(string giftCardNumber)
		 {
			PluginContext.Log.Debug("Uploader.GetGiftCard :: started.");
			// The card number is sent as a query parameter, and no location is attached.
			var response = this.DirectRequest<ApiGiftCardGetRequest, ApiGiftCardGetResponse>(new ApiGiftCardGetRequest(giftCardNumber));

			PluginContext.Log.Debug("Uploader.GetGiftCard :: finished.");
			return response;
		}

		public decimal GetBalance(long ctcId, bool getPoints = false)
		{
			// 0 is returned both for a zero balance and when no answer arrives. getPoints chooses
			// PointBalance over CashBalance.
			var result = 0M;
			PluginContext.Log.Debug("Uploader.GetBalance :: started.");
			var balance = this.DirectRequest<ApiLoyaltyGetBalanceRequest, ApiLoyaltyGetBalanceResponse>(new ApiLoyaltyGetBalanceRequest(ctcId));
			if (balance != null)
			{
				result = getPoints ? balance.PointBalance : balance.CashBalance;
			}

			PluginContext.Log.Debug("Uploader.GetBalance :: finished.");
			return result;
		}

		public long GetContactBy(EnumTallavanCommands enumTallavanCommand, string searchFieldName, string searchText)
		{
			PluginContext.Log.Debug("Uploader.GetContactBy :: started.");
			var result = 0L;
			var requestData = new ApiContactGetContactIDsByRequest(enumTallavanCommand, searchFieldName, searchText);

			var response = this.DirectRequest<ApiContactGetContactIDsByRequest, ApiContactGetContactIDsByResponse>(requestData);

			if (response != null && response.Response)
			{
				// Takes the first contact id in the list. The result is 0 when Response is false,
				// when the list is null or empty, or when no answer arrives.
				result = response.CtcIDs?.FirstOrDefault()?.CtcId ?? 0;
			}

			PluginContext.Log.Debug("Uploader.GetContactBy :: finished.");
			return result;
		}

		public ApiLoyaltyGetCustomerDetailsResponse GetCustomerDetail(ApiLoyaltyGetCustomerDetailsRequest apiLoyaltyGetCustomerDetailsRequest)
		{
			PluginContext.Log.Debug("Uploader.GetCustomerDetail :: started.");
			ApiLoyaltyGetCustomerDetailsResponse result = null;
			var details = DirectRequest<ApiLoyaltyGetCustomerDetailsRequest, ApiLoyaltyGetCustomerDetailsResponse>(apiLoyaltyGetCustomerDetailsRequest);

			if (details != null)
			{
				// A response whose CustomerId is 0, including a fallback object, is treated as not
				// found and gives null.
				if (details?.CustomerId != 0)
				{
					result = details;
				}
			}

			PluginContext.Log.Debug("Uploader.GetCustomerDetail :: finished.");
			return result;
		}

		public long FindMemberNumber(EnumTallavanCommands enumTallavanCommand, string searchFieldName, string searchText)
		{
			PluginContext.Log.Debug("Uploader.FindMemberNumber :: started.");
			var result = 0L;
			var requestData = new ApiContactGetContactIDsByRequest(enumTallavanCommand, searchFieldName, searchText);

			var response = this.DirectRequest<ApiContactGetContactIDsByRequest, ApiContactGetContactIDsByResponse>(requestData);

			if ((response != null) && response.Response)
			{
				// Sends the same lookup request as GetContactBy, but reads the single CtcID field
				// instead of the list.
				result = response.CtcID;
			}

			PluginContext.Log.Debug("Uploader.FindMemberNumber :: finished.");
			return result;
		}
		public (long? reservationCode, string description) PostApiLoyaltyReservePointsByAmount(long ctcId, decimal amount, IOrder order)
		{
			long? reservationCode = null;
			string description = string.Empty;

			var request = new ApiLoyaltyReservePointsByAmountRequest(ctcId, amount, order);

			request.LocationId = this.LocationID;

			var response = this.DirectRequest<ApiLoyaltyReservePointsByAmountRequest, ApiLoyaltyReservePointsByAmountResponse>(request);
			if (response != null)
			{
				// reservationCode stays null when no answer arrives or when the answer carries no
				// code. description holds the text of Error.
				reservationCode = response.PointsReservationCode;
				description = response?.Error.ToString() ?? string.Empty;
			}

			return (reservationCode, description);
		}

		public string DownloadImage(string url, string voucherCode)
		{
			// The file is named after the voucher code, and an existing file is reused without
			// downloading it again. A failed download leaves no file. The path is returned whether
			// or not the download happened.
			var tempFile = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), voucherCode + ".png");

			if (!File.Exists(tempFile))
			{
				// OpenWrite creates the file before the request runs, so it is deleted again when
				// the download fails.
				IRestResponse response;
				using (var toStream = File.OpenWrite(tempFile))
				{
					var request = new RestRequest(url)
					{
						ResponseWriter = responseStream =>
				{
							using (responseStream)
							{
								responseStream.CopyTo(toStream);
								PluginContext.Log.Debug(@"Saved to : " + tempFile);
							}
						}
					};

					// The request goes through the shared client, so the client's timeout, user
					// agent, default headers and authenticator apply to it.
					response = this.restClient.Execute(request);
				}

				if (response.ResponseStatus != ResponseStatus.Completed || response.StatusCode != HttpStatusCode.OK)
				{
					File.Delete(tempFile);
				}
			}

			return tempFile;
		}
		public ApiBasketConfirmRedeemBenefitResponse BasketConfirmRedeemBenefit(string redemptionId)
		{
			PluginContext.Log.Debug("Uploader.RevertBasketBenefitRedemption :: started.");
			// Confirm and revert each send only the redemption id and return DirectRequest's
			// result unchanged, null included.
			var response = DirectRequest<ApiBasketConfirmRedeemBenefitRequest, ApiBasketConfirmRedeemBenefitResponse>(new ApiBasketConfirmRedeemBenefitRequest(redemptionId));

			PluginContext.Log.Debug("Uploader.RevertBasketBenefitRedemption :: finished.");
			return response;
		}
		public ApiBasketRevertBenefitRedemptionResponse RevertBasketBenefitRedemption(string redemptionId)
		{
			PluginContext.Log.Debug("Uploader.RevertBasketBenefitRedemption :: started.");
			var response = DirectRequest<ApiBasketRevertBenefitRedemptionRequest, ApiBasketRevertBenefitRedemptionResponse>(new ApiBasketRevertBenefitRedemptionRequest(redemptionId));

			PluginContext.Log.Debug("Uploader.RevertBasketBenefitRedemption :: finished.");
			return response;
		}

		public ApiBasketRedeemBenefitResponse PostBasketRedeemBenefit(ApiBasketRedeemBenefitRequest redeemBenefit)
		{
			PluginContext.Log.Debug("Uploader.PostBasketRedeemBenefit :: started.");
			// The caller must set Basket, because its LocationId is overwritten with LocationID
			// here.
			redeemBenefit.Basket.LocationId = this.LocationID;
			var response = this.DirectRequest<ApiBasketRedeemBenefitRequest, ApiBasketRedeemBenefitResponse>(redeemBenefit);

			PluginContext.Log.Debug("Uploader.PostBasketRedeemBenefit :: finished.");
			return response;
		}

		public bool PostProducts(ApiProductPostRequest apiProductPostRequest)
		{
			PluginContext.Log.Debug("Uploader.PostProducts :: started.");
			var result = false;
			var response = this.DirectRequest<ApiProductPostRequest, ApiProductPostResponse>(apiProductPostRequest);

			// The result is true only when an answer arrives with Response true. A fallback for an
			// unparsed answer has Response false.
			if (response != null && response.Response)
			{
				result = response.Response;
			}

			PluginContext.Log.Debug("Uploader.PostProducts :: finished.");
			return result;
		}

		public ApiVoucherGetResponse VoucherGet(string voucherCode)
		{
			PluginContext.Log.Debug("Uploader.VoucherGet :: started.");
			var request = new ApiVoucherGetRequest(voucherCode);
			var response = this.DirectRequest<ApiVoucherGetRequest, ApiVoucherGetResponse>(request);

			PluginContext.Log.Debug("Uploader.VoucherGet :: finished.");
			return response;
		}

		public bool PostProductGroups(ApiProductPostProductGroupRequest apiProductPostProductGroupRequest)
		{
			PluginContext.Log.Debug("Uploader.PostProductGroups :: started.");
			var result = false;
			var response = this.DirectRequest<ApiProductPostProductGroupRequest, ApiProductPostProductGroupResponse>(apiProductPostProductGroupRequest);

			if (response != null && response.Response)
			{
				result = response.Response;
			}

			PluginContext.Log.Debug("Uploader.PostProductGroups :: finished.");
			return result;
		}

		public List<ListProductGroup> GetProductGroups(ApiProductGetProductGroupsRequest apiProductGetProductGroupsRequest)
		{
			var response = this.DirectRequest<ApiProductGetProductGroupsRequest, ApiProductGetProductGroupsResponse>(apiProductGetProductGroupsRequest);

			if (response != null)
			{
				if (response.Response)
				{
					// null covers no answer, Response false, and a missing or empty list alike.
					// Callers never receive an empty list.
					if (response.ListProductGroup != null && response.ListProductGroup.Any())
					{
						return response.ListProductGroup;
					}
				}
			}

			return null;
		}

		public bool LoyaltyCancelReservePoints(long reservationCode)
		{
			PluginContext.Log.Debug("Uploader.LoyaltyCancelReservePoints :: started.");
			var result = false;

			var requestData = new ApiLoyaltyCancelReservePointsRequest(reservationCode);

			var data = this.DirectRequest<ApiLoyaltyCancelReservePointsRequest, ApiLoyaltyCancelReservePointsResponse>(requestData);

			if (data != null)
			{
				result = data.Response;
				// data.Error is converted with ToString before the check, so Error must be
				// non-null. The error is logged, but the result still comes from Response alone.
				if (!string.IsNullOrEmpty(data.Error.ToString()))
				{
					PluginContext.Log.Error($"Uploader.LoyaltyCancelReservePoints :: {data.Error}");
				}
			}

			PluginContext.Log.Info("Uploader.LoyaltyCancelReservePoints :: finished.");
			return result;
		}

		public (bool? respond, string description) PostTransaction(ApiTransactionPostRequest transactionPostRequest)
		{
			bool? response = null;
			string description = string.Empty;

			// The stored string id is converted with ToInt, because this contract carries the
			// location as an integer.
			transactionPostRequest.LocationId = LocationID.ToInt();

			PluginContext.Log.Debug("Uploader.PostTransaction :: started.");
			var transactionPostResponse = DirectRequest<ApiTransactionPostRequest, ApiTransactionPostResponse>(transactionPostRequest);

			if (transactionPostResponse != null)
			{
				// Any answer gives a non-null Response. That includes the fallback for unreadable
				// JSON, whose Error holds the parse message, so the queue then drops the item.
				response = transactionPostResponse.Response;

				// description is filled only for a failed answer that has error text. A successful
				// answer that carries an Error value leaves it empty.
				if (!string.IsNullOrEmpty(transactionPostResponse?.Error?.ToString()) && (response == false))
				{
					PluginContext.Log.Error($"Uploader.PostTransaction :: {transactionPostResponse.Error}");
					description = transactionPostResponse.Error;
				}
			}

			PluginContext.Log.Info("Uploader.PostTransaction :: finished.");
			return (response, description);
		}

		private bool GetLocationId()
		{
			bool result = false;

			PluginContext.Log.Info("Uploader.GetLocationId :: started");
			// This call goes through the normal expiry check. Right after Login the token is
			// fresh, so no second login happens unless the token expires within five minutes.
			var response = this.DirectRequest<ApiLocationGetRequest, ApiLocationGetResponse>(new ApiLocationGetRequest());

			if (response != null)
			{
				if (!response.Response)
				{
					return false;
				}

				// Picks the first location whose name equals the configured LocationName, using
				// the ordinal, case-sensitive string Equals. With no match, LocationID becomes
				// null and the method returns false.
				this.LocationID = response.Locations.FirstOrDefault(l => l.LocationName.Equals(Settings.Default.LocationName))?.LocationId;

				if (!string.IsNullOrEmpty(this.LocationID))
				{
					result = true;
				}
			}
			else
			{
				return false;
			}

			PluginContext.Log.Info($"Uploader.GetLocationId :: LocationId = {LocationID}");
			return result;
		}

		public bool Login(bool isLogin = true)
		{
			PluginContext.Log.Info("Login started.");
			var result = false;
			var requestData = new AccessTokenRequest();
			// isLogin true keeps DirectRequest from checking expiry, which would otherwise lead
			// back into Login.
			var response = DirectRequest<AccessTokenRequest, AccessTokenResponse>(requestData, isLogin);

			if (response == null)
			{
				PluginContext.Operations.AddErrorMessage(Resources.Language.TallavanUploader_Login_NoConnection, PluginHelpers.FrontName, TimeSpan.FromSeconds(40));
			}
			else if (!string.IsNullOrEmpty(response?.ErrorDescription))
			{
				PluginContext.Operations.AddErrorMessage(response.ErrorDescription, PluginHelpers.FrontName, TimeSpan.FromSeconds(40));
			}
			else
			{
				// The expiry is stored in UTC, the form DirectRequest compares against. It is set
				// even when the token is empty, in which case the result stays false.
				TokenExpires = response.Expires.UtcDateTime;
				if (!string.IsNullOrEmpty(response?.AccessToken ?? string.Empty))
				{
					// The token is placed on the shared authenticator, so every later request
					// through restClient carries it.
					jwtAuthenticator.SetBearerToken(response.AccessToken);
					result = true;
				}
			}
			PluginContext.Log.Info("Login finished.");
			return result;
		}

		/// <summary>
		/// Отправка запроса в TALLAVAN
		/// </summary>
		/// <typeparam name="T1">Контракт запроса должен быть отмечен аттрибутом JsonObject</typeparam>
		/// <typeparam name="T2">Контракт ответа должен быть отмечен аттрибутом JsonObject</typeparam>
		/// <param name="requestBody">Контракт запроса</param>
		/// <param name="isLogin">Отправлять ли проверку авторизации и проверять ли ТЕКУЩУЮ авторизацию. По умолчанию - false (делать проверку авторизации и обновлять, если она не действительна)</param>
		/// <returns>Контракт ответа</returns>
		private T2 DirectRequest<T1, T2>(T1 requestBody, bool isLogin = false)
		{
			if (!isLogin) // Если вошли не в функции авторизации/обновления доступа
			{
				// Example: with a token expiring at 12:00 UTC, a call at 11:56 compares 12:00 <
				// 12:01 and logs in again first. A failed login returns default(T2), which is null
				// for class types.
				if (TokenExpires < DateTimeOffset.Now.AddMinutes(5).UtcDateTime)
					// если истекло или истечёт в ближайшие 5 минут
				{
					if (!this.Login(isLogin: true)) return default(T2); //авторизуемся/обновляем доступ
				}
			}

			PluginContext.Log.Info($"Token will expire : {TokenExpires.ToLocalTime()}");

			T2 result = default(T2);

			// The loop makes at least one attempt. It stops at the first parsed answer or after
			// TriedCount attempts, sleeping TriedCountTimeout seconds between them. With values of
			// 3 and 2, three failures cost two 2-second sleeps, and the outcome of the last
			// attempt is returned.
			for (int i = 1; ; i++)
			{
				PluginContext.Log.Info($"DirectRequest :: Send request to host try {i} from {Settings.Default.TriedCount}");

				try
				{
					var response = this.restClient.Execute(requestBody.CreateRequest());

					// A non-OK status is only logged. The body is still parsed, so an error
					// payload that fits T2 is returned like any other answer.
					if (response.StatusCode != HttpStatusCode.OK)
					{
						PluginContext.Log.Error(
							$"DirectRequest :: Response status code: {response.StatusCode}.\nResponse Content:\n{response.Content}");
					}

					if (string.IsNullOrEmpty(response.Content))
					{
						PluginContext.Log.Error("DirectRequest :: Response content is null.");
					}

					// Every response body is logged at debug level except the login answer, which
					// carries the access token.
					if (!(requestBody is AccessTokenRequest))
					{
						PluginContext.Log.Debug(response.Content);
					}
					result = JsonConvert.DeserializeObject<T2>(response.Content);

					// An answer that parses to null is thrown into the general catch below, so it
					// counts as no answer and is retried.
					if (result == null) throw new Exception("Bad response from host.");

					break;
				}
				catch (JsonException jsonException)
				{
					PluginContext.Log.Error("DirectRequest :: JsonException.", jsonException);
					// When the answer cannot be read the caller gets a new T2 with Response = false
					// and Error set, not null. So T2 needs a public parameterless constructor.
					result = (T2)Activator.CreateInstance(typeof(T2));
					result.TrySetProperty("Error", jsonException.Message);
					result.TrySetProperty("Response", false);
				}
				catch (Exception e)
				{
					// No answer at all: the caller gets null.
					PluginContext.Log.Error("DirectRequest :: Exception.", e);
					result = default(T2);
				}

				if (i >= Settings.Default.TriedCount) break;

				Thread.Sleep(TimeSpan.FromSeconds(Settings.Default.TriedCountTimeout));
			}

			PluginContext.Log.Info("DirectRequest :: Operation completed.");
			return result;
		}

		public void Dispose()
		{
			// MinValue makes the next DirectRequest log in again before sending.
			this.TokenExpires = DateTime.MinValue;
			this.Token = string.Empty;
			// Reconnect starts a new queue sender.
			this.sendQueueTimer?.Dispose();
		}
	}
#endregion

#region Request
	public class AccessTokenRequest : ARequest
	{
		public AccessTokenRequest() : base()
		{
			// The login sends username, password and grant_type from the settings as parameters,
			// matching the field names of the OAuth 2.0 password grant.
			base.GetOrPostParams = new System.Collections.Generic.Dictionary<string, string> { };
			base.GetOrPostParams.Add("username", Settings.Default["Username"].ToString());
			base.GetOrPostParams.Add("password", Settings.Default["Password"].ToString());
			base.GetOrPostParams.Add("grant_type", "password");

			this.EnumTallavanCommands = EnumTallavanCommands.AccessToken;
			this.Method = Method.POST;
		}
	}

	public class ApiBasketConfirmRedeemBenefitRequest : ARequest
	{
		public ApiBasketConfirmRedeemBenefitRequest()
		{
			this.Method = Method.POST;
			this.EnumTallavanCommands = EnumTallavanCommands.ApiBasketConfirmRedeemBenefit;
		}

		public ApiBasketConfirmRedeemBenefitRequest(string redemptionId) : this()
		{
			RedemptionID = redemptionId;
		}

		[JsonProperty("RedemptionID")]
		public string RedemptionID { get; set; }
	}

	/// <summary>
	/// Null CustomerId, Basket and VoucherCode are left out of the JSON. RedemptionType is always
	/// sent, as 1 unless changed, under the lowercase key redemptionType.
	/// </summary>
	[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
	public class ApiBasketRedeemBenefitRequest : ARequest
	{
		public ApiBasketRedeemBenefitRequest() : base()
		{
			this.Method = Method.POST;
			this.EnumTallavanCommands = EnumTallavanCommands.ApiBasketRedeemBenefit;
			RedemptionType = 1;
		}

		[JsonProperty("CustomerID")]
		public long? CustomerId { get; set; }

		[JsonProperty("Basket")]
		public Basket Basket { get; set; }

		[JsonProperty("VoucherCode")]
		public string VoucherCode { get; set; }

		[JsonProperty("redemptionType")]
		public long RedemptionType { get; set; } = 1;
	}

	/// <summary>
	/// PostBasketRedeemBenefit overwrites LocationId. OrderDate is serialized with its offset.
	/// </summary>
	public class Basket
	{
		[JsonProperty("OrderID")]
		public long OrderId { get; set; }

		[JsonProperty("LocationID")]
		public string LocationId { get; set; }

		[JsonProperty("OrderDate")]
		public DateTimeOffset OrderDate { get; set; }

		[JsonProperty("BasketItems")]
		public List<BasketItem> BasketItems { get; set; }
		[JsonProperty("TotalCostExclTax")]
		public decimal TotalCostExclTax { get; set; }

		[JsonProperty("TotalCost")]
		public decimal TotalCost { get; set; }

		[JsonProperty("SourceID")]
		public string SourceId { get; set; }

		[JsonProperty("VATNumber")]
		public string VatNumber { get; set; }
	}

	public class BasketItem
	{
		[JsonProperty("ItemID")]
		public long ItemId { get; set; }

		[JsonProperty("Name")]
		public string Name { get; set; }

		[JsonProperty("ProductCode")]
		public string ProductCode { get; set; }

		[JsonProperty("Quantity")]
		public decimal Quantity { get; set; }

		[JsonProperty("UnitPrice")]
		public decimal UnitPrice { get; set; }

		[JsonProperty("DiscountAmount")]
		public decimal DiscountAmount { get; set; }

		[JsonProperty("PointsDiscount")]
		public decimal PointsDiscount { get; set; }

		[JsonProperty("TotalAmountExclTax")]
		public decimal TotalAmountExclTax { get; set; }

		[JsonProperty("TotalAmount")]
		public decimal TotalAmount { get; set; }

		/// <summary>
		/// CustomerId and ModifierItems are left out when null. Modifiers nest as BasketItem lists
		/// of their own.
		/// </summary>
		[JsonProperty("CustomerID", NullValueHandling = NullValueHandling.Ignore)]
		public long? CustomerId { get; set; }

		[JsonProperty("ModifierItems", NullValueHandling = NullValueHandling.Ignore)]
		public List<BasketItem> ModifierItems { get; set; }
	}

	public class ApiBasketRevertBenefitRedemptionRequest : ARequest
	{
		public ApiBasketRevertBenefitRedemptionRequest()
		{
			this.Method = Method.POST;
			this.EnumTallavanCommands = EnumTallavanCommands.ApiBasketRevertBenefitRedemption;
		}

		public ApiBasketRevertBenefitRedemptionRequest(string redemptionId) : this()
		{
			RedemptionID = redemptionId;
		}

		[JsonProperty("RedemptionID")]
		public string RedemptionID { get; set; }
	}
	
	public class ApiContactGetContactIDsByRequest : ARequest
	{
		public ApiContactGetContactIDsByRequest(EnumTallavanCommands enumTallavanCommands, string searchFieldName, string searchText)
		{
			// One request class serves several lookups. The caller picks the command, and also the
			// name and value of the single query parameter.
			this.Method = Method.GET;

			this.EnumTallavanCommands = enumTallavanCommands;

			this.QueryParams = new System.Collections.Generic.Dictionary<string, string>
			{
				{
					searchFieldName, searchText
				}
			};
		}
	}

	public class ApiGiftCardGetRequest : ARequest
	{
		public ApiGiftCardGetRequest()
		{
			this.Method = Method.GET;

			this.EnumTallavanCommands = EnumTallavanCommands.ApiGiftCardGet;
		}

		public ApiGiftCardGetRequest(string giftCardNumber) : this()
		{
			// The card number travels as the GiftCard query parameter of a GET.
			this.QueryParams = new System.Collections.Generic.Dictionary<string, string>
			{
				{
					"GiftCard", giftCardNumber
				}
			};
		}
	}

	public class ApiGiftCardRefundRequest : ARequest
	{
		public ApiGiftCardRefundRequest(Guid orderId, string giftCard, decimal sum) : this()
		{
			// The order Guid is sent in its default hyphenated form. Date is the local time with
			// its offset at the moment the request is built, and LocationId stays null until
			// GiftCardRefund sets it.
			ExternalId = orderId.ToString();
			GiftCard = giftCard;
			Amount = sum;
			Date = DateTimeOffset.Now;
		}

		public ApiGiftCardRefundRequest()
		{
			Method = Method.POST;
			EnumTallavanCommands = EnumTallavanCommands.ApiGiftCardRefund;
		}

		[JsonProperty("GiftCard")]
		public string GiftCard { get; set; }

		[JsonProperty("Amount")]
		public decimal Amount { get; set; }

		[JsonProperty("ExternalID")]
		public string ExternalId { get; set; }

		[JsonProperty("LocationID")]
		public string LocationId { get; set; }

		[JsonProperty("Date")]
		public DateTimeOffset Date { get; set; }
	}
#endregion
}
