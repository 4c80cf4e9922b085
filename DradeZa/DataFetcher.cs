using System;
using System.Configuration;
using System.Net;
using System.Text;
using DradeZa.v2.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DradeZa
{
    /// <summary>
    /// Клиент складской системы: JSON по HTTP на адрес из настройки WarehouseAddress
    /// </summary>
    public class DataFetcher
    {
        public delegate void OnProcessingHandler(bool processing);
        // true при начале запроса, false при его завершении
        public event OnProcessingHandler OnProcessing;

        string address = ConfigurationManager.AppSettings["WarehouseAddress"];

        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Выполнить метод складской системы
        /// </summary>
        /// <param name="method">Имя метода</param>
        /// <param name="args">Параметры метода</param>
        /// <param name="data">Данные ответа при успехе</param>
        /// <returns>Результат операции</returns>
        public ResultInfo Fetch<T>(string method, object args, out T data)
        {
            data = default(T);
            SetProcessing(true);
            try
            {
                using (var client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var reply = JObject.Parse(client.UploadString(address + method, JsonConvert.SerializeObject(args)));
                    var resultInfo = reply.ToObject<ResultInfo>();
                    if (resultInfo.OperationResult == OperationResult.Succes && reply["Data"] != null)
                        data = reply["Data"].ToObject<T>();
                    return resultInfo;
                }
            }
            catch (Exception ex)
            {
                return new ResultInfo(OperationResult.Error, ex.Message, "Ошибка связи");
            }
            finally
            {
                SetProcessing(false);
            }
        }

        void SetProcessing(bool processing)
        {
            IsProcessing = processing;
            if (OnProcessing != null)
                OnProcessing(processing);
        }
    }
}
