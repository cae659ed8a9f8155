/*
 * Sends and fetches store-to-store transfers and transfer requests over HTTP. Each one travels as
 * an ItemCount serialized to JSON and Base64-wrapped inside a message envelope, and is unwrapped
 * again when fetched. The constructor reads the service base address from settings and builds
 * every endpoint URL once. The fetch methods fill uppercase placeholders in those templates with
 * Replace before each call, and all calls share one HttpClient held by the instance. Send, update
 * and delete methods report through a SendResult instead of throwing, and fetch methods return an
 * empty or partial list on failure.
 */
using CheckPoint;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;
using System.Net;

namespace Utilities
{
     public class StoreTransfersClient
     {
          /// <summary>
          /// Endpoint URLs fixed per instance by the constructor. The templates hold the literal
          /// tokens MASTERUSER, STORE and TRANSFERID. Replace is ordinal and case-sensitive, so it
          /// swaps only those tokens and leaves lowercase query keys such as receivingstore or
          /// sendingstore untouched.
          /// </summary>
          string mSendTransferURL;
          string mGetIncomingTransfersURL;
          string mGetOutgoingTransfersURL;
          string mDeleteTransferURL;
          string mSendTransferRequestURL;
          string mGetTransferRequestsURL;
          string mGetOutgoingTransferRequestsURL;
          string mDeleteTransferRequestURL;
          /// <summary>
          /// One client for the life of the instance, reused by every request, so connections can
          /// be kept across calls instead of opened per call.
          /// </summary>
          HttpClient mClient;

          public StoreTransfersClient()
          {
               mClient = new HttpClient();
               // The service's base address is a setting; the fixed address is its default.
               string server = new SettingService().getSetting("TransfersServerAddress", "https://s01.transfers.example").TrimEnd('/');
               // Every path below is appended to the trimmed base, so a configured address ending
               // in '/' still gives a single slash before /callback.
               mSendTransferURL = server + "/callback/api/v1/transfers";
               // Example: masteruser "m1" and store "s2" turn this template into
               // .../transfers?masteruserid=m1&receivingstore=s2. Incoming transfers share the
               // POST path used for sending but filter on the receiving store; outgoing ones use
               // the separate transfersout path filtered on the sending store.
               mGetIncomingTransfersURL = server + "/callback/api/v1/transfers?masteruserid=MASTERUSER&receivingstore=STORE";
               mGetOutgoingTransfersURL = server + "/callback/api/v1/transfersout?masteruserid=MASTERUSER&sendingstore=STORE";
               mDeleteTransferURL = server + "/callback/api/v1/transfers/TRANSFERID";
               mSendTransferRequestURL = server + "/callback/api/v1/transferrequests";
               // Requests are listed for the store named as sending, and outgoing requests for the
               // requesting store, matching how requestTransfer fills those two envelope fields.
               mGetTransferRequestsURL = server + "/callback/api/v1/transferrequests?masteruserid=MASTERUSER&sendingstore=STORE";
               mGetOutgoingTransferRequestsURL = server + "/callback/api/v1/transferrequestsout?masteruserid=MASTERUSER&requestingstore=STORE";
               mDeleteTransferRequestURL = server + "/callback/api/v1/transferrequests/TRANSFERID";
          }

          /// <summary>
          /// Wraps text as Base64 of its UTF-8 bytes, so the serialized ItemCount rides as one
          /// opaque string field inside the outer JSON. Example: "{}" becomes "e30=".
          /// </summary>
          string Base64Encode(string plainText)
          {
               var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
               return Convert.ToBase64String(plainTextBytes);
          }

          /// <summary>
          /// Inverse of Base64Encode. It throws FormatException for text that isn't valid Base64
          /// and ArgumentNullException for null; every caller here sits inside a try block.
          /// </summary>
          string Base64Decode(string base64EncodedData)
          {
               var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
               return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
          }

          /// <summary>
          /// Posts a new transfer from sendingStore to the ItemCount's target store. The caller
          /// supplies the sending store, while the receiving store comes from the ItemCount itself.
          /// </summary>
          public async Task<CheckPoint.SendResult> approveStoreTransfer(ItemCount countToSend, string masteruser, string sendingStore)
          {
               // On success this object is returned exactly as constructed; only the failure
               // branches write result and message.
               SendResult sendResult = new SendResult();
               try
               {
                    // The ItemCount is serialized whole and carried in jsonMessage. GUID, the two
                    // stores and masteruser are also copied out as plain envelope fields the
                    // service can filter on. Status starts at 0 for every transfer sent here.
                    StoreTransferMessage messageToSend = new StoreTransferMessage()
                    {
                         GUID = countToSend.guid,
                         sendingStore = sendingStore,
                         receivingStore = countToSend.targetStoreId,
                         Status = 0,
                         masteruserID = masteruser,
                         jsonMessage = Base64Encode(JsonConvert.SerializeObject(countToSend))
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(messageToSend), System.Text.Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage
                    {
                         RequestUri = new Uri(mSendTransferURL),
                         Method = HttpMethod.Post
                    };

                    request.Content = content;
                    var response = await mClient.SendAsync(request);
                    // Only 200 counts as success. Any other status, including 201 or 204, falls
                    // through and reports the response's reason phrase.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    // Exceptions from serialization, URI building or the network, including a null
                    // countToSend, become a failed result instead of propagating to the caller.
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Posts a transfer request. Unlike approveStoreTransfer, both stores come from the
          /// ItemCount: sendingStoreId fills sendingStore and targetStoreId fills requestingStore.
          /// Status is copied from its transferRequestStatus instead of being fixed at 0.
          /// </summary>
          public async Task<CheckPoint.SendResult> requestTransfer(ItemCount countToSend, string masteruser)
          {
               SendResult sendResult = new SendResult();
               try
               {
                    TransferRequestMessage messageToSend = new TransferRequestMessage()
                    {
                         GUID = countToSend.guid,
                         sendingStore = countToSend.sendingStoreId,
                         requestingStore = countToSend.targetStoreId,
                         Status = countToSend.transferRequestStatus,
                         masteruserID = masteruser,
                         jsonMessage = Base64Encode(JsonConvert.SerializeObject(countToSend))
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(messageToSend), System.Text.Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage
                    {
                         RequestUri = new Uri(mSendTransferRequestURL),
                         Method = HttpMethod.Post
                    };

                    request.Content = content;
                    var response = await mClient.SendAsync(request);
                    // Writes the response's status line and headers to the console for every
                    // response, success or failure.
                    Console.WriteLine("Transfers: " + response.ToString());
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Changes the status of an existing transfer by PUT to the send path plus /update. Only
          /// GUID and Status are set on the envelope, so messageId identifies the transfer and the
          /// store fields and jsonMessage stay unset. The result rules match approveStoreTransfer.
          /// </summary>
          public async Task<CheckPoint.SendResult> updateStoreTransfer(string messageId, int status)
          {
               SendResult sendResult = new SendResult();
               try
               {
                    StoreTransferMessage messageToSend = new StoreTransferMessage()
                    {
                         GUID = messageId,
                         Status = status
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(messageToSend), System.Text.Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage
                    {
                         RequestUri = new Uri(mSendTransferURL + "/update"),
                         Method = HttpMethod.Put
                    };

                    request.Content = content;
                    var response = await mClient.SendAsync(request);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Same as updateStoreTransfer, but against the transfer-request path with a
          /// TransferRequestMessage. messageId goes into GUID, the field requestTransfer filled
          /// from the ItemCount's guid.
          /// </summary>
          public async Task<CheckPoint.SendResult> updateTransferRequest(string messageId, int status)
          {
               SendResult sendResult = new SendResult();
               try
               {
                    TransferRequestMessage messageToSend = new TransferRequestMessage()
                    {
                         GUID = messageId,
                         Status = status
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(messageToSend), System.Text.Encoding.UTF8, "application/json");

                    var request = new HttpRequestMessage
                    {
                         RequestUri = new Uri(mSendTransferRequestURL + "/update"),
                         Method = HttpMethod.Put
                    };

                    request.Content = content;
                    var response = await mClient.SendAsync(request);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Deletes a transfer by putting messageId into the path in place of TRANSFERID; for
          /// example, "abc" gives .../transfers/abc. Only 200 counts as success.
          /// </summary>
          public async Task<CheckPoint.SendResult> deleteStoreTransfer(string messageId)
          {
               SendResult sendResult = new SendResult();
               try
               {
                    string request = mDeleteTransferURL.Replace("TRANSFERID", messageId);
                    var requestMessage = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Delete
                    };
                    var response = await mClient.SendAsync(requestMessage);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Same as deleteStoreTransfer, against the transfer-request path.
          /// </summary>
          public async Task<CheckPoint.SendResult> deleteTransferRequest(string messageId)
          {
               SendResult sendResult = new SendResult();
               try
               {
                    string request = mDeleteTransferRequestURL.Replace("TRANSFERID", messageId);
                    var requestMessage = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Delete
                    };
                    var response = await mClient.SendAsync(requestMessage);
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         return sendResult;
                    }
                    sendResult.result = false;
                    sendResult.message = response.ReasonPhrase;
                    return sendResult;
               }
               catch (Exception ex)
               {
                    sendResult.result = false;
                    sendResult.message = ex.Message;
                    return sendResult;
               }
          }

          /// <summary>
          /// Lists transfers addressed to receivingStore. The body is read before the status is
          /// checked. On a non-200 status the list stays empty. Each envelope's jsonMessage is
          /// Base64-decoded and deserialized back into an ItemCount, and null results are skipped.
          /// </summary>
          public async Task<List<ItemCount>> getIncomingTransfers(string masteruser, string receivingStore)
          {
               List<ItemCount> transfers = new List<ItemCount>();
               try
               {
                    string request = mGetIncomingTransfersURL.Replace("MASTERUSER", masteruser).Replace("STORE", receivingStore);
                    var message = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Get
                    };
                    var response = await mClient.SendAsync(message);
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         var myList = JsonConvert.DeserializeObject<List<StoreTransferMessage>>(result);
                         if (myList != null)
                         {
                              // This loop has no per-item try. One envelope whose jsonMessage
                              // fails to decode ends the loop through the outer catch, and the
                              // transfers added before it are still returned.
                              foreach (var data in myList)
                              {
                                   string jsonmessage = data.jsonMessage;
                                   ItemCount transfer = JsonConvert.DeserializeObject<ItemCount>(Base64Decode(jsonmessage));
                                   if (transfer != null) {
                                        transfers.Add(transfer);
                                   }
                              }
                         }
                    }
               }
               catch (Exception e) {
                    // Logs the error and falls through to return whatever was collected, possibly
                    // nothing, so the caller cannot tell a failure from an empty result.
                    Console.WriteLine(e.Message);
               }
               return transfers;
          }

          /// <summary>
          /// Lists transfers sent from sendingStore via the transfersout path, with the same
          /// empty-on-failure result as getIncomingTransfers.
          /// </summary>
          public async Task<List<ItemCount>> getOutgoingTransfers(string masteruser, string sendingStore)
          {
               List<ItemCount> transfers = new List<ItemCount>();
               try
               {
                    string request = mGetOutgoingTransfersURL.Replace("MASTERUSER", masteruser).Replace("STORE", sendingStore);
                    var message = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Get
                    };
                    var response = await mClient.SendAsync(message);
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         var myList = JsonConvert.DeserializeObject<List<StoreTransferMessage>>(result);
                         if (myList != null)
                         {
                              foreach (var data in myList)
                              {
                                   // Each item has its own try, so a bad envelope is logged and
                                   // skipped while the rest are still decoded. In
                                   // getIncomingTransfers, by contrast, one bad item stops the
                                   // loop.
                                   try {
                                        string jsonmessage = data.jsonMessage;
                                        ItemCount transfer = JsonConvert.DeserializeObject<ItemCount>(Base64Decode(jsonmessage));
                                        if (transfer != null) transfers.Add(transfer);
                                   }
                                   catch (Exception x) {
                                        Console.WriteLine(x.ToString());
                                   }
                              }
                         }
                    }
               }
               catch (Exception e)
               {
                    Console.WriteLine(e.Message);
               }
               return transfers;
          }

          /// <summary>
          /// Lists transfer requests that name sendingStore as the sending store. Decoding works as
          /// in getIncomingTransfers, with no per-item try, so one bad envelope ends the loop.
          /// </summary>
          public async Task<List<ItemCount>> getTransferRequests(string masteruser, string sendingStore)
          {
               List<ItemCount> transfers = new List<ItemCount>();
               try
               {
                    string request = mGetTransferRequestsURL.Replace("MASTERUSER", masteruser).Replace("STORE", sendingStore);
                    var message = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Get
                    };
                    var response = await mClient.SendAsync(message);
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         var myList = JsonConvert.DeserializeObject<List<TransferRequestMessage>>(result);
                         if (myList != null)
                         {
                              foreach (var data in myList)
                              {
                                   string jsonmessage = data.jsonMessage;
                                   ItemCount transfer = JsonConvert.DeserializeObject<ItemCount>(Base64Decode(jsonmessage));
                                   // As in getOutgoingTransferRequests, the service's Status is the current one.
                                   if (transfer != null) transfer.transferRequestStatus = data.Status;
                                   if (transfer != null) transfers.Add(transfer);
                              }
                         }
                    }
               }
               catch (Exception e)
               {
                    Console.WriteLine(e);
               }
               return transfers;
          }

          /// <summary>
          /// Lists requests made by requestingStore. Each item is decoded in its own try, and
          /// failures are dropped without logging.
          /// </summary>
          public async Task<List<ItemCount>> getOutgoingTransferRequests(string masteruser, string requestingStore)
          {
               List<ItemCount> transfers = new List<ItemCount>();
               try
               {
                    string request = mGetOutgoingTransferRequestsURL.Replace("MASTERUSER", masteruser).Replace("STORE", requestingStore);
                    var message = new HttpRequestMessage
                    {
                         RequestUri = new Uri(request),
                         Method = HttpMethod.Get
                    };
                    var response = await mClient.SendAsync(message);
                    var result = await response.Content.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                         var myList = JsonConvert.DeserializeObject<List<TransferRequestMessage>>(result);
                         if (myList != null)
                         {
                              foreach (var data in myList)
                              {
                                   try {
                                        string jsonmessage = data.jsonMessage;
                                        ItemCount transfer = JsonConvert.DeserializeObject<ItemCount>(Base64Decode(jsonmessage));
                                        if (transfer != null)
                                        {
                                             // The envelope's Status overwrites the one inside the
                                             // decoded ItemCount, so a status changed through
                                             // updateTransferRequest shows up here.
                                             transfer.transferRequestStatus = data.Status;
                                             transfers.Add(transfer);
                                        }
                                   }
                                   catch (Exception) { }
                              }
                         }
                    }
               }
               catch (Exception e)
               {
                    // Logs the error and returns the items gathered before it, possibly none.
                    Console.WriteLine(e);
               }
               return transfers;
          }
     }
}
