/*
 * Plain data holders: a purchase receipt with store, transaction id and payload, and an Android
 * payload made of JSON text plus a signature.
 */
using UnityEngine;
using UnityUtilities;
using Newtonsoft.Json;


namespace SiegeCastles
{
        public class Receipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;

            /// <summary>
            /// The parameterless constructor starts every field as an empty string instead of null.
            /// </summary>
            public Receipt()
            {
                Store = TransactionID = Payload = "";
            }
            public Receipt(string store, string transactionID, string payload)
            {
                Store = store;
                TransactionID = transactionID;
                Payload = payload;
            }
        }

        public class PayloadAndroid
        {
            public string json;
            public string signature;

            /// <summary>
            /// Gives json and signature the same empty-string defaults.
            /// </summary>
            public PayloadAndroid()
            {
                json = signature = "";
            }
            public PayloadAndroid(string _json, string _signature)
            {
                json = _json;
                signature = _signature;
            }
        }

   
}
