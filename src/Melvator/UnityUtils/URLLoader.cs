/*
 * Carries one action to the network layer and decodes its reply into a ResponseBase. ParseResponse
 * stores the raw text and calls Decode, which URLLoader<TResponse> overrides to decode into its
 * own type. Serialize turns the action's own public properties into request fields.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using Melvator.Farm;
using Melvator.Network;
using Melvator.Response;
using Melvator.GameAction;
using Melvator.Types;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// 단일 객체용 URLLoader.
    /// </summary>
    public class URLLoader : AbstractUrlLoader
    {
        /// <summary>
        /// URL 요청으로 pojo에 매핑된 결과.
        /// </summary>
        public ResponseBase response;

        public ActionBase Action;

        public Type responseType = typeof(ResponseBase);

        public URLLoader(ActionBase action)
        {
            this.Action = action;
            IsCompleted = false;
        }

        /// <summary>
        /// Enqueues itself and returns NetworkBehaviour's wait enumerator for a caller to yield on.
        /// </summary>
        public IEnumerator Load()
        {
            NetworkBehaviour.Instance.Enqueue(this);
            return NetworkBehaviour.Instance.Wait(this);
        }

        /// <summary>
        /// Always throws, since this loader has no URL of its own.
        /// </summary>
        public override string GetURL()
        {
            throw new Exception("Non-batching URLoader cannot be called directly!");
        }

        public override void ParseResponse(string rawResult)
        {
            RawResult = rawResult;
            Decode();
            // The is test also rejects null, so a failed decode skips this. A ServerException
            // reply is decoded a second time to log its message.
            if ((response is ResponseBase) && response.Result == ResultType.ServerException)
            {
                ResponseServerException exception = SolJSON.Convert.JsonConverter.ToObject<ResponseServerException>(RawResult);
                Debug.LogWarning(exception.Message);
            }
        }

        public virtual void Decode()
        {
            response = SolJSON.Convert.JsonConverter.ToObject(responseType, RawResult) as ResponseBase;
        }

        /// <summary>
        /// Reads only properties declared on the concrete action class, so ActionBase's Context and
        /// GameObject are not sent. The key lowercases the first letter, so ItemId becomes itemId.
        /// Null values are omitted, ints and enums become decimal strings, strings pass through
        /// unchanged, and anything else is serialized to JSON.
        /// </summary>
        public Dictionary<string, string> Serialize()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            Type action = Action.GetType();
            PropertyInfo[] properties = action.GetProperties(
                BindingFlags.Public
                | BindingFlags.Instance
                | BindingFlags.DeclaredOnly);
            foreach (var propertyInfo in properties)
            {
                StringBuilder rbuilder = new StringBuilder();
                rbuilder.Append(propertyInfo.Name.Substring(0, 1).ToLower());
                rbuilder.Append(propertyInfo.Name.Substring(1));
                string key = rbuilder.ToString();

                var method = propertyInfo.GetGetMethod();
                var value = method.Invoke(Action, null);
                if (value == null)
                    continue;
                if (propertyInfo.PropertyType == typeof(int))
                {
                    result[key] = ((int)value).ToString();
                }
                else if (propertyInfo.PropertyType == typeof(string))
                {
                    result[key] = (string)value;
                }
                else if ((propertyInfo.PropertyType).IsEnum)
                {
                    result[key] = ((int)value).ToString();
                }
                else
                {
                    result[key] = SolJSON.Convert.JsonConverter.ToJSON(value, false);
                }
            }
            return result;
        }
    }
}
