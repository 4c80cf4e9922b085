// Stand-in for the warehouse system that the terminal talks to, which cannot be had here.
// A loopback HTTP server (HttpListener) on the address of the setting WarehouseAddress in
// src/App.config; every method is a POST of JSON arguments to ADDRESS + method, answered with
// {OperationResult, Message, Description, Data}. Its state is loaded from seed.json beside it
// and kept in memory; POST state returns the whole state.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WarehouseServer
{
    public class Product
    {
        public string ID, Index, Name, Unit;
        public decimal Price;
        public List<JObject> Barcodes = new List<JObject>();
    }

    public class Slot
    {
        public string Code;
        // Остатки по ID продукта
        public Dictionary<string, decimal> Stock = new Dictionary<string, decimal>();
    }

    public class StoreTask
    {
        public string ID, Number, InvoiceNumber, AccountName, Status, Basket;
        public int Places;
        // Строки задания и содержимое корзины по ID продукта
        public Dictionary<string, decimal> Lines = new Dictionary<string, decimal>();
        public Dictionary<string, decimal> InBasket = new Dictionary<string, decimal>();

        public decimal Need(string id)
        {
            return Lines[id] - Got(id);
        }

        public decimal Got(string id)
        {
            decimal q;
            return InBasket.TryGetValue(id, out q) ? q : 0;
        }
    }

    public class State
    {
        public List<Product> Products = new List<Product>();
        public List<Slot> Slots = new List<Slot>();
        public List<StoreTask> Tasks = new List<StoreTask>();
    }

    /// <summary>
    /// A refusal: answered as Unsuccessful with its message
    /// </summary>
    class Refusal : Exception
    {
        public Refusal(string message) : base(message) { }
    }

    public class Server
    {
        public State State;
        readonly HttpListener listener = new HttpListener();
        int lastBarcodeID;

        public Server(string address, string seedFile)
        {
            State = JsonConvert.DeserializeObject<State>(File.ReadAllText(seedFile));
            lastBarcodeID = State.Products.SelectMany(p => p.Barcodes).Select(b => (int)b["ID"]).DefaultIfEmpty(0).Max();
            listener.Prefixes.Add(address);
        }

        static void Main()
        {
            var address = ConfigurationManager.AppSettings["WarehouseAddress"];
            new Server(address, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json")).Start();
            Console.WriteLine("Warehouse stand-in on " + address);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            var thread = new Thread(delegate ()
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (HttpListenerException) { return; }
                    catch (ObjectDisposedException) { return; }
                    Respond(context);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Respond(HttpListenerContext context)
        {
            var reply = new JObject();
            try
            {
                JObject args;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    args = JObject.Parse(reader.ReadToEnd());
                object data;
                lock (State)
                    data = Handle(context.Request.Url.AbsolutePath.Trim('/'), args, reply);
                reply["OperationResult"] = "Succes";
                reply["Data"] = data == null ? null : JToken.FromObject(data);
            }
            catch (Refusal ex)
            {
                reply["OperationResult"] = "Unsuccessful";
                reply["Message"] = ex.Message;
            }
            catch (Exception ex)
            {
                reply["OperationResult"] = "Error";
                reply["Message"] = ex.Message;
            }
            var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
            context.Response.ContentType = "application/json; charset=utf-8";
            // One connection a request: no kept-alive connection outlives a restarted stand-in
            context.Response.KeepAlive = false;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        object Handle(string method, JObject args, JObject reply)
        {
            switch (method)
            {
                case "tasks":
                    int count = (int)args["count"];
                    return State.Tasks.Where(t => t.Status != "Closed").Skip(((int)args["page"] - 1) * count).Take(count).Select(TaskView).ToList();

                case "task":
                    var found = State.Tasks.FirstOrDefault(t => args["id"] != null ? t.ID == (string)args["id"] : t.Number == (string)args["number"]);
                    if (found == null)
                        throw new Refusal("Задание не найдено: " + (args["id"] ?? args["number"]));
                    return TaskView(found);

                case "nextslot":
                    var task = FindTask(args);
                    var slots = State.Slots.Where(s => task.Lines.Keys.Any(id => task.Need(id) > 0 && Stock(s, id) > 0)).ToList();
                    if (slots.Count == 0)
                        throw new Refusal("Нет ячеек с продуктами задания");
                    int current = State.Slots.FindIndex(s => s.Code == (string)args["slot"]);
                    return new { Code = (slots.FirstOrDefault(s => State.Slots.IndexOf(s) > current) ?? slots[0]).Code };

                case "basket":
                    return new { Code = FindTask(args).Basket };

                case "offerings":
                    task = FindTask(args);
                    count = (int)args["count"];
                    return task.Lines.Keys.Skip(((int)args["page"] - 1) * count).Take(count).Select(id => OfferingView(task, FindSlot(args, false), id)).ToList();

                case "offering":
                    task = FindTask(args);
                    var product = args["barcode"] != null
                        ? State.Products.FirstOrDefault(p => p.Barcodes.Any(b => (string)b["Code"] == (string)args["barcode"]))
                        : State.Products.FirstOrDefault(p => p.ID == (string)args["id"]);
                    if (product == null)
                        throw new Refusal("Продукт не найден: " + (args["barcode"] ?? args["id"]));
                    if (!task.Lines.ContainsKey(product.ID))
                        throw new Refusal("Продукта нет в задании: " + product.Name);
                    return OfferingView(task, FindSlot(args, false), product.ID);

                case "move":
                    task = FindTask(args);
                    var slot = FindSlot(args, true);
                    string pid = (string)args["id"];
                    decimal quantity = (decimal)args["quantity"];
                    if ((string)args["basket"] != task.Basket)
                        throw new Refusal("Корзина не найдена: " + args["basket"]);
                    if (!task.Lines.ContainsKey(pid))
                        throw new Refusal("Продукта нет в задании");
                    if (quantity <= 0 || quantity > task.Need(pid))
                        throw new Refusal("Количество больше требуемого: " + task.Need(pid));
                    if (quantity > Stock(slot, pid))
                        throw new Refusal("Недостаточно на ячейке " + slot.Code + ": " + Stock(slot, pid));
                    slot.Stock[pid] -= quantity;
                    task.InBasket[pid] = task.Got(pid) + quantity;
                    if (task.Lines.Keys.All(id => task.Need(id) <= 0))
                        task.Status = "Confirmed";
                    reply["Description"] = string.Format("В корзине {0}: {1}", task.Basket, task.Got(pid));
                    return TaskView(task);

                case "amount":
                    task = FindTask(args);
                    return task.InBasket.Sum(l => l.Value * State.Products.First(p => p.ID == l.Key).Price);

                case "ship":
                    task = FindTask(args);
                    if (task.Status == "Closed")
                        throw new Refusal("Задание уже закрыто");
                    task.Places = (int)args["places"];
                    task.Status = "Closed";
                    return TaskView(task);

                case "barcodes":
                    product = State.Products.FirstOrDefault(p => p.ID == (string)args["id"]);
                    if (product == null)
                        throw new Refusal("Продукт не найден: " + args["id"]);
                    var barcodes = ((JArray)args["barcodes"]).Cast<JObject>().ToList();
                    foreach (var b in barcodes.Where(b => string.IsNullOrEmpty((string)b["ID"])))
                        b["ID"] = (++lastBarcodeID).ToString();
                    product.Barcodes = barcodes;
                    return barcodes;

                case "state":
                    return State;
            }
            throw new Refusal("Неизвестный метод: " + method);
        }

        StoreTask FindTask(JObject args)
        {
            var task = State.Tasks.FirstOrDefault(t => t.ID == (string)args["task"]);
            if (task == null)
                throw new Refusal("Задание не найдено");
            return task;
        }

        Slot FindSlot(JObject args, bool required)
        {
            var slot = State.Slots.FirstOrDefault(s => s.Code == (string)args["slot"]);
            if (slot == null && required)
                throw new Refusal("Ячейка подготовки не найдена");
            return slot;
        }

        static decimal Stock(Slot slot, string id)
        {
            decimal q;
            return slot != null && slot.Stock.TryGetValue(id, out q) ? q : 0;
        }

        static object TaskView(StoreTask t)
        {
            return new { t.ID, t.Number, t.InvoiceNumber, t.AccountName, t.Status };
        }

        object OfferingView(StoreTask task, Slot slot, string id)
        {
            var p = State.Products.First(x => x.ID == id);
            return new { p.ID, p.Index, p.Name, p.Unit, InTask = task.Lines[id], OnCustomerSlot = Stock(slot, id), OnShipmentSlot = task.Got(id), p.Barcodes };
        }
    }
}
