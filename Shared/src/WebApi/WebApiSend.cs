/*
 * Sends order, item, AR, payment and favorite changes from the device to the web API, and asks the
 * API to check, finish or delete orders and AR records. Every call has the same shape: wrap the
 * user and either the data or just a key in a request DTO, append a fixed route to the base url,
 * post it through the inherited Post, and return the result's Value. Exceptions are caught and
 * dropped, so most methods return null when the post throws. CheckOrder and the order version of
 * Finish instead always return an object with defaults filled in. The single-item and
 * single-payment methods wrap their argument in a one-element list and reuse the list versions.
 */
using AirServices.DTO.Requests;
using AirServices.DTO.Responses;
using Plugin.Permissions;
using Shared.Ordering.Elements.Auxiliary;
using Shared.WebApi.Base;
using Shared.WebApi.Objects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.WebApi
{
    public class WebApiSend : WebApiClient
    {
        #region Variables and Declarations

		/// <summary>
		/// Passed to the base client as its first argument, in milliseconds going by its name.
		/// 60000 is one minute, twice the value the version check uses.
		/// </summary>
		private static double timeoutMillis = 60000;
		
		#endregion

		#region Constructors and Destructors

		public WebApiSend() : base(WebApiSend.timeoutMillis, 0)
        {
        }

        #endregion

        #region Orders

        /// <summary>
        /// Sends the whole order, packed as an OrderPackage, to /send/order. Returns null if
        /// building the package or the post throws.
        /// </summary>
        public async Task<SendOrderResponse> Order(Setup.Config.User user, Ordering.Headers.Order order)
        {
            SendOrderRequest request = null;
            SendOrderResponse response = null;
            try
            {
                request = new SendOrderRequest()
                {
                    User = user,
                    Order = new OrderPackage(order)
                };

                //Get / update all order information
                string requestUrl = url + "/send/order";
				PostResult<SendOrderResponse> result = await this.Post<SendOrderResponse>(requestUrl, request);
				response = result.Value;
            }
            catch (Exception)
            {
			}
            return response;
        }

        public async Task<SendItemResponse> Item(Setup.Config.User user, Ordering.Headers.Order order, Ordering.Elements.Item item)
        {
            // Wraps the one item in a list, so single and batch sends share one request shape and
            // one route.
            return await this.Items(user, order, new List<Ordering.Elements.Item>() { item });
        }

        /// <summary>
        /// Packs each item into an ItemPackage and posts them to /send/items with the order's key
        /// rather than the whole order. An empty list still sends a request with no packages, and
        /// any exception leaves the result null.
        /// </summary>
        public async Task<SendItemResponse> Items(Setup.Config.User user, Ordering.Headers.Order order, List<Ordering.Elements.Item> items)
        {
            SendItemRequest request = null;
            SendItemResponse response = null;
            try
            {
                List<ItemPackage> itemPackages = new List<ItemPackage>();
                foreach (Ordering.Elements.Item item in items)
                {
                    itemPackages.Add(new ItemPackage(item));
                }
                request = new SendItemRequest()
                {
                    User = user,
                    OrderKey = order.Key,
                    Items = itemPackages
                };

                //Update order information
                string requestUrl = url + "/send/items";
				var jsonRequest = this.contentToJSON(request);

				PostResult<SendItemResponse> result = await this.Post<SendItemResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
            return response;
        }

		/// <summary>
		/// Asks the server whether the order can go ahead, then normalizes the reply so callers
		/// always get an object with a non-null Alerts list. A failed post is handled like a reply
		/// with no alerts.
		/// </summary>
		public async Task<CheckOrderResponse> CheckOrder(Setup.Config.User user, Ordering.Headers.Order order)
        {
            CheckOrderRequest request = null;
			CheckOrderResponse response = null;
            try
            {
                request = new CheckOrderRequest()
                {
                    User = user,
                    OrderKey = order.Key
                };
 
                //Update order information
                string requestUrl = url + "/check/order";
				PostResult<CheckOrderResponse> result = await this.Post<CheckOrderResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception)
            {
			}
			// A fresh object replaces a null reply, and an empty list replaces a null Alerts, so
			// the checks below never dereference null.
			response ??= new CheckOrderResponse();
            response.Alerts ??= new List<Ordering.Auxiliary.Alert>();
            // Any alert from the server forces Status to 1, so server alerts pass through
            // unchanged and the generic error below is skipped. For example, a reply with Status 0
            // and two alerts ends with Status 1 and the same two alerts.
            if (response.Alerts.Count > 0)
            {
                response.Status = 1;
            }
            if (response.Status == 0)
            {
                //We act as if we have to go to the server, but the device in question has either failed to send
                //something that it shouldn't have, or the server didn't acknowledge with a proper response.  In this
                //case, kick up an error without letting the user change anything, which will force the app back
                //via the alert manager to the home screen.
                Ordering.Auxiliary.Alert alert = new Ordering.Auxiliary.Alert()
                {
                    Active = true,
                    Type = "error",
                    Message = "Sorry, but we were unable to properly contact the server.  Please try again, or contact support if you continue to have problems.",
                    OptionNo = "Okay",
                    OptionYes = "Okay",
                    AlertID = 0
                };
                // Clearing first ensures the list ends with exactly this one generic error alert.
                response.Alerts.Clear();
				response.Alerts.Add(alert);
            }
            return response;
        }

		/// <summary>
		/// Posts only the order key to /finish/order. A failed post yields an empty response
		/// instead of null, and a missing ConfirmationNumber becomes an empty string, so callers
		/// can read it directly.
		/// </summary>
		public async Task<FinishOrderResponse> Finish(Setup.Config.User user, Ordering.Headers.Order order)
        {
            FinishOrderRequest request = null;
			FinishOrderResponse response = null;
            try
            {
                request = new FinishOrderRequest()
                {
                    User = user,
                    OrderKey = order.Key
                };

                //Get / update all order information
                string requestUrl = url + "/finish/order";
				PostResult<FinishOrderResponse> result = await this.Post<FinishOrderResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
			response ??= new FinishOrderResponse();
            response.ConfirmationNumber ??= "";
            return response;

        }

        #endregion

        #region AR

        /// <summary>
        /// Sends the whole AR record, packed as an ARPackage, to /send/ar. Returns null when the
        /// post throws.
        /// </summary>
        public async Task<SendARResponse> AR(Setup.Config.User user, Ordering.Headers.AR ar)
        {
            SendARRequest request = null;
            SendARResponse response = null;
            try
            {
                request = new SendARRequest()
                {
                    User = user,
                    AR = new ARPackage(ar)
                };

                //Update ar information
                string requestUrl = url + "/send/ar";
				PostResult<SendARResponse> result = await this.Post<SendARResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
			return response;
        }

        public async Task<SendPaymentResponse> Payment(Setup.Config.User user, Ordering.Headers.AR ar, Ordering.Elements.Payment payment)
        {
            // Wraps the one payment in a list and reuses the batch send.
            return await this.Payments(user, ar, new List<Ordering.Elements.Payment>() { payment });
        }

		/// <summary>
		/// Packs each payment into a PaymentPackage and posts them with the AR key to
		/// /send/payments. Any failure leaves the result null.
		/// </summary>
		public async Task<SendPaymentResponse> Payments(Setup.Config.User user, Ordering.Headers.AR ar, List<Ordering.Elements.Payment> payments)
        {
			SendPaymentRequest request = null;
			SendPaymentResponse response = null;
            try
            {
                List<PaymentPackage> paymentPackages = new List<PaymentPackage>();
                foreach (Ordering.Elements.Payment payment in payments)
                {
					paymentPackages.Add(new PaymentPackage(payment));
                }
                request = new SendPaymentRequest()
                {
                    User = user,
                    ARKey = ar.Key,
					Payments = paymentPackages
                };
                //Update ar information
                string requestUrl = url + "/send/payments";
				PostResult<SendPaymentResponse> result = await this.Post<SendPaymentResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
									string exs = ex.Message;				
            }
            return response;
        }

        /// <summary>
        /// Posts the AR key to /check/ar and returns the reply as received, without the alert or
        /// status handling that CheckOrder applies. Returns null on failure.
        /// </summary>
        public async Task<CheckARResponse> CheckAR(Setup.Config.User user, Ordering.Headers.AR ar)
        {
			CheckARRequest request = null;
            CheckARResponse response = null;
            try
            {
                request = new CheckARRequest()
                {
                    User = user,
                    ARKey = ar.Key
                };

                //Update ar information
                string requestUrl = url + "/check/ar";
				PostResult<CheckARResponse> result = await this.Post<CheckARResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
            return response;
        }

        /// <summary>
        /// This Finish overload is chosen by the AR argument type. It posts the AR key to
        /// /finish/ar and, unlike the order version, returns null when the post throws.
        /// </summary>
        public async Task<FinishARResponse> Finish(Setup.Config.User user, Ordering.Headers.AR ar)
        {
			FinishARRequest request = null;
            FinishARResponse response = null;
            try
            {
                request = new FinishARRequest()
                {
                    User = user,
                    ARKey = ar.Key
                };

                //Update ar information
                string requestUrl = url + "/finish/ar";
				PostResult<FinishARResponse> result = await this.Post<FinishARResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
			return response;
        }
        #endregion

        #region Deletion
		/// <summary>
		/// Builds the same SendOrderRequest as Order, with the full order package, but posts it to
		/// /delete/order. The reply type is the same one Order uses.
		/// </summary>
		public async Task<SendOrderResponse> DeleteOrder(Setup.Config.User user, Ordering.Headers.Order order)
        {
            SendOrderRequest request = null;
            SendOrderResponse response = null;
            try
            {
                request = new SendOrderRequest()
                {
                    User = user,
                    Order = new OrderPackage(order)
                };
 
                //Get / update all order information
                string requestUrl = url + "/delete/order";
				PostResult<SendOrderResponse> result = await this.Post<SendOrderResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
			return response;
        }

        /// <summary>
        /// Wraps the one item in a list and reuses DeleteItems.
        /// </summary>
        public async Task<SendItemResponse> DeleteItem(Setup.Config.User user, Ordering.Headers.Order order, Ordering.Elements.Item item)
        {
            return await this.DeleteItems(user, order, new List<Ordering.Elements.Item>() { item });
        }

		/// <summary>
		/// Uses the same request as Items, the order key plus one ItemPackage per item, but sends
		/// it to /delete/items.
		/// </summary>
		public async Task<SendItemResponse> DeleteItems(Setup.Config.User user, Ordering.Headers.Order order, List<Ordering.Elements.Item> items)
		{
            SendItemRequest request = null;
            SendItemResponse response = null;
            try
            {
                List<ItemPackage> itemPackages = new List<ItemPackage>();
                foreach (Ordering.Elements.Item item in items)
                {
                    itemPackages.Add(new ItemPackage(item));
                }
                request = new SendItemRequest()
                {
                    User = user,
                    OrderKey = order.Key,
                    Items = itemPackages
                };

                //Update order information
                string requestUrl = url + "/delete/items";
				PostResult<SendItemResponse> result = await this.Post<SendItemResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
				string exs = ex.Message;
				
			}
            return response;
        }

        /// <summary>
        /// Sends the full ARPackage, as AR does, but to /delete/ar instead of /send/ar.
        /// </summary>
        public async Task<SendARResponse> DeleteAR(Setup.Config.User user, Ordering.Headers.AR ar)
        {
            SendARRequest request = null;
            SendARResponse response = null;
            try
            {
                request = new SendARRequest()
                {
                    User = user,
                    AR = new ARPackage(ar)
                };

                //Update ar information
                string requestUrl = url + "/delete/ar";
				PostResult<SendARResponse> result = await this.Post<SendARResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception ex)
            {
								string exs = ex.Message;				
			}
			return response;
		}



        /// <summary>
        /// Wraps the one payment in a list and reuses DeletePayments.
        /// </summary>
        public async Task<SendPaymentResponse> DeletePayment(Setup.Config.User user, Ordering.Headers.AR ar, Ordering.Elements.Payment payment)
        {
			return await this.DeletePayments(user, ar, new List<Ordering.Elements.Payment>() { payment });
        }

        /// <summary>
        /// Uses the same request shape as Payments, the AR key plus one PaymentPackage per payment,
        /// but posts it to /delete/payments.
        /// </summary>
        public async Task<SendPaymentResponse> DeletePayments(Setup.Config.User user, Ordering.Headers.AR ar, List<Ordering.Elements.Payment> payments)
        {
            SendPaymentRequest request = null;
			SendPaymentResponse response = null;
			try
            {
                List<PaymentPackage> paymentPackages = new List<PaymentPackage>();
                foreach (Ordering.Elements.Payment payment in payments)
                {
                    paymentPackages.Add(new PaymentPackage(payment));
                }
                request = new SendPaymentRequest()
                {
                    User = user,
                    ARKey = ar.Key,
                    Payments = paymentPackages
                };
                //Update ar information
                string requestUrl = url + "/delete/payments";
				PostResult<SendPaymentResponse> result = await this.Post<SendPaymentResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception)
            {
				
			}
			return response;
        }
        #endregion 

        #region Favorites
        /// <summary>
        /// Wraps the one favorite in a new list and calls the list overload.
        /// </summary>
        public async Task<SendFavoriteResponse> SendFavorites(Setup.Config.User user, Ordering.Favorites.Favorite favorite)
        {
            List<Ordering.Favorites.Favorite> favorites = new List<Ordering.Favorites.Favorite>();
            favorites.Add(favorite);
            return await this.SendFavorites(user, favorites);
        }

        /// <summary>
        /// The favorites go into the request as given, with no packaging step, and are posted to
        /// /send/favorites. Returns null if the post throws.
        /// </summary>
        public async Task<SendFavoriteResponse> SendFavorites(Setup.Config.User user, List<Ordering.Favorites.Favorite> favorites)
        {
            SendFavoriteRequest request = null;
            SendFavoriteResponse response = null;
            try
            {
                request = new SendFavoriteRequest()
                {
                    User = user,
					Favorites = favorites
                };
                string requestUrl = url + "/send/favorites";

				PostResult<SendFavoriteResponse> result = await this.Post<SendFavoriteResponse>(requestUrl, request);
				response = result.Value;
			}
			catch (Exception)
            {
				
			}
			return response;
        }
        #endregion
    }
}
