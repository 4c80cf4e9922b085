/*
 * Holds the warehouse task and product a terminal screen is working on, loads them and their lists
 * through DataFetcher, and reports each change by event on the calling thread. Single-item loads
 * store the fetched item only on success and then pass it to the caller's callback. List loads
 * only raise their list event and change no state. Every product request starts from the derived
 * class's TaskArgs, and replacing the task clears a set product first, so listeners see the
 * product drop before the new task arrives.
 */
using System;
using System.Collections.Generic;
using DradeZa.v2.Models;
using Newtonsoft.Json.Linq;

namespace DradeZa.v2
{
    /// <summary>
    /// Общий обработчик складских заданий
    /// </summary>
    /// <typeparam name="TTask">Класс задания</typeparam>
    /// <typeparam name="TOffering">Класс продукта задания</typeparam>
    public abstract class TaskProcessor<TTask, TOffering> where TTask : class where TOffering : class
    {
        public delegate void OnErrorEventHandler(string message);
        public delegate void StoreTaskChangedEventHandler(TTask storeTask, ResultInfo resultInfo);
        public delegate void TaskStatusChangedEventHandler(TaskStatus taskStatus, ResultInfo resultInfo);
        public delegate void OfferingChangedEventHandler(TOffering offering, ResultInfo resultInfo);
        public delegate void StoreTaskListChangedEventHandler(List<TTask> storeTasks, ResultInfo resultInfo);
        public delegate void OfferingsListChangedEventHandler(List<TOffering> offerings, ResultInfo resultInfo);

        public event OnErrorEventHandler OnError;
        public event StoreTaskChangedEventHandler OnStoreTaskChanged;
        public event TaskStatusChangedEventHandler OnTaskStatusChanged;
        public event OfferingChangedEventHandler OnOfferingChanged;
        public event StoreTaskListChangedEventHandler OnStoreTaskListChanged;
        public event OfferingsListChangedEventHandler OnOfferingsListChanged;

        /// <summary>
        /// Assign through StoreTask and Offering rather than these fields, because only the
        /// property setters raise the change events.
        /// </summary>
        TTask storeTask;
        TOffering offering;

        public Scanner Scanner { get; private set; }
        public DataFetcher DataFetcher { get; private set; }

        // Признак выполнения запроса
        public bool DataProcessing { get { return DataFetcher.IsProcessing; } }

        protected TaskProcessor()
        {
            Scanner = new Scanner();
            DataFetcher = new DataFetcher();
        }

        /// <summary>
        /// Текущее задание; при смене сбрасывается текущий продукт
        /// </summary>
        public virtual TTask StoreTask
        {
            get { return storeTask; }
            set
            {
                // Clearing goes through the Offering property, not the field, so
                // OnOfferingChanged(null) fires before OnStoreTaskChanged; this happens even when
                // the same task is assigned again.
                if (offering != null)
                    Offering = null;
                storeTask = value;
                // There is no equality check: every assignment, including null, notifies
                // listeners, and the result passed is always Succes.
                if (OnStoreTaskChanged != null)
                    OnStoreTaskChanged(value, new ResultInfo(OperationResult.Succes));
            }
        }

        /// <summary>
        /// Текущий продукт задания
        /// </summary>
        public TOffering Offering
        {
            get { return offering; }
            set
            {
                offering = value;
                if (OnOfferingChanged != null)
                    OnOfferingChanged(value, new ResultInfo(OperationResult.Succes));
            }
        }

        /// <summary>
        /// Параметры запросов о загруженном задании
        /// </summary>
        protected abstract JObject TaskArgs();

        /// <summary>
        /// Derived classes cannot invoke the events themselves, so they raise them through these
        /// helpers; with no subscriber the call does nothing.
        /// </summary>
        protected void Error(string message)
        {
            if (OnError != null)
                OnError(message);
        }

        protected void TaskStatusChanged(TaskStatus taskStatus, ResultInfo resultInfo)
        {
            if (OnTaskStatusChanged != null)
                OnTaskStatusChanged(taskStatus, resultInfo);
        }

        /// <summary>
        /// Получить страницу списка заданий
        /// </summary>
        public void GetTasksList(int page, int count)
        {
            List<TTask> tasks;
            // The list event is raised after every fetch, failed or not, so handlers must check
            // resultInfo before using tasks.
            var resultInfo = DataFetcher.Fetch("tasks", new { page, count }, out tasks);
            if (OnStoreTaskListChanged != null)
                OnStoreTaskListChanged(tasks, resultInfo);
        }

        /// <summary>
        /// Получить страницу списка продуктов задания
        /// </summary>
        public void GetOfferingsList(int page = 1)
        {
            // Paging is added on top of the derived class's task parameters with a fixed page size
            // of 10, e.g. GetOfferingsList(2) sends those parameters plus page 2 and count 10.
            var args = TaskArgs();
            args["page"] = page;
            args["count"] = 10;
            List<TOffering> offerings;
            var resultInfo = DataFetcher.Fetch("offerings", args, out offerings);
            if (OnOfferingsListChanged != null)
                OnOfferingsListChanged(offerings, resultInfo);
        }

        public void GetTaskByCode(string number, Action<TTask, ResultInfo> callback)
        {
            GetTask(new { number }, callback);
        }

        public void GetTaskByID(string id, Action<TTask, ResultInfo> callback)
        {
            GetTask(new { id }, callback);
        }

        /// <summary>
        /// On success the task becomes current, clearing the product and raising events, before the
        /// callback runs, so the callback already sees the switch; on failure the current task
        /// stays. The callback is invoked unconditionally, so a null one throws
        /// NullReferenceException.
        /// </summary>
        void GetTask(object args, Action<TTask, ResultInfo> callback)
        {
            TTask task;
            var resultInfo = DataFetcher.Fetch("task", args, out task);
            if (resultInfo.OperationResult == OperationResult.Succes)
                StoreTask = task;
            callback(task, resultInfo);
        }

        public void GetOfferingByID(string id, Action<TOffering, ResultInfo> callback)
        {
            // Same pattern as GetTask for products, with the id added to the task parameters; a
            // failed fetch leaves Offering unchanged.
            var args = TaskArgs();
            args["id"] = id;
            TOffering result;
            var resultInfo = DataFetcher.Fetch("offering", args, out result);
            if (resultInfo.OperationResult == OperationResult.Succes)
                Offering = result;
            callback(result, resultInfo);
        }
    }
}
