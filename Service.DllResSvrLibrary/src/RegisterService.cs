using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Service.DllResSvrLibrary.Model;
using Utilities.AppTool;

namespace Service.DllResSvrLibrary
{
    /// <summary>
    /// The licence client. Activation, binding and synchronising ask the licence server (POST of a
    /// JSON request to ServerAddress + "/activate", "/bind" or "/order"); the orders and products it
    /// granted and the free-use times are kept in a file in the program's AppData folder.
    /// </summary>
    public class RegisterService : IRegisterService
    {
        /// <summary>
        /// The licence server (scheme, host and port, e.g. "http://127.0.0.1:8090"); taken from the
        /// environment variable LICENSE_SERVER. Empty: no server, every request fails.
        /// </summary>
        public static string ServerAddress { get; set; } = Environment.GetEnvironmentVariable("LICENSE_SERVER");

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// The file the orders, products and used free times are kept in.
        /// </summary>
        public string StorePath { get; set; } = Path.Combine(ApplicationTool.GetAPPDATAPath(), "register.json");

        public event Action<VerifyResult> ErrorEvent;

        public List<OrderInfo> ActivateFeature(string email, string code)
        {
            Answer answer = Ask("activate", email, code, null);
            return answer == null || !string.IsNullOrEmpty(answer.error) ? new List<OrderInfo>() : answer.orders;
        }

        public List<ProductConifginfo> BindFeature(string email, string code, ref List<int> productIds)
        {
            Answer answer = Ask("bind", email, code, productIds);
            if (answer == null || !string.IsNullOrEmpty(answer.error))
            {
                return new List<ProductConifginfo>();
            }
            Keep(email, code, answer);
            return answer.products;
        }

        public void SyncRegisterInfo()
        {
            foreach (Account account in Load().Accounts.ToList())
            {
                Sync(account.Email, account.Code);
            }
        }

        public void SyncSingleOrder(List<OrderInfo> orders, string email, string code)
        {
            if (orders != null && orders.Any())
            {
                Sync(email, code);
            }
        }

        public List<OrderInfomation> GetAllOrderInfo()
        {
            return Load().Accounts.SelectMany(a => a.Orders).ToList();
        }

        public List<CurrentExpiredFeature> GetAllProduct()
        {
            return Load().Accounts.SelectMany(a => a.Products).ToList();
        }

        public int RemoveOrderInfo(string orderId)
        {
            lock (this)
            {
                Store store = Load();
                List<Account> removed = store.Accounts.Where(a => a.Code == orderId).ToList();
                store.Accounts.RemoveAll(removed.Contains);
                Save(store);
                return removed.Sum(a => a.Orders.Count);
            }
        }

        public void AddRemoveFeature(int productId, string featureCode)
        {
            lock (this)
            {
                Store store = Load();
                foreach (Account account in store.Accounts)
                {
                    OrderInfomation order = account.Orders.FirstOrDefault(o => o.ProductID == productId);
                    if (order != null && !account.Products.Any(p => p.ProductID == productId && p.FeatureName == featureCode))
                    {
                        account.Products.Add(new CurrentExpiredFeature { FeatureName = featureCode, LimitStr = order.error ?? "", OrderID = order.OrderID, ProductID = productId, ExpiredTime = order.OverTime });
                    }
                }
                Save(store);
            }
        }

        public (int, int) ReadUsedTimes()
        {
            Store store = Load();
            store.UsedTimes.TryGetValue("upgradeos", out int upgrade);
            store.UsedTimes.TryGetValue("clean", out int clean);
            return (upgrade, clean);
        }

        public void UpdateUsedTimes(string key, int times)
        {
            lock (this)
            {
                Store store = Load();
                store.UsedTimes[key] = times;
                Save(store);
            }
        }

        /// <summary>
        /// Asks the server again for one order: its answer replaces what the store holds for it, and
        /// a refusal removes it. When the server cannot be reached the store stays as it is.
        /// </summary>
        private void Sync(string email, string code)
        {
            Answer answer = Ask("order", email, code, null);
            if (answer == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(answer.error))
            {
                Keep(email, code, answer);
            }
            else
            {
                lock (this)
                {
                    Store store = Load();
                    store.Accounts.RemoveAll(a => a.Email == email && a.Code == code);
                    Save(store);
                }
            }
        }

        /// <summary>
        /// Sends a request to the licence server. Returns its answer, whose error is set when it
        /// refused, or null when the request was not sent or not answered; both raise ErrorEvent.
        /// </summary>
        private Answer Ask(string path, string email, string code, List<int> productIds)
        {
            if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(code))
            {
                ErrorEvent?.Invoke(new VerifyResult { Result = "An account e-mail and a licence code are required." });
                return null;
            }
            Answer answer = null;
            try
            {
                string body = JsonConvert.SerializeObject(new { email, code, computer = Environment.MachineName, productIds });
                using (HttpResponseMessage response = client.PostAsync(ServerAddress.TrimEnd('/') + "/" + path, new StringContent(body, Encoding.UTF8, "application/json")).Result)
                {
                    string text = response.Content.ReadAsStringAsync().Result;
                    answer = (text.TrimStart().StartsWith("{") ? JsonConvert.DeserializeObject<Answer>(text, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }) : null) ?? new Answer();
                    if (!response.IsSuccessStatusCode && string.IsNullOrEmpty(answer.error))
                    {
                        answer.error = ((int)response.StatusCode).ToString() + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceWarning("Licence server " + path + ": " + e.Message);
            }
            if (answer == null || !string.IsNullOrEmpty(answer.error))
            {
                ErrorEvent?.Invoke(new VerifyResult { Result = answer == null ? "" : answer.error });
            }
            return answer;
        }

        /// <summary>
        /// Keeps the orders and products the server granted to email and code, in place of those
        /// kept for them before.
        /// </summary>
        private void Keep(string email, string code, Answer answer)
        {
            lock (this)
            {
                Store store = Load();
                store.Accounts.RemoveAll(a => a.Email == email && a.Code == code);
                store.Accounts.Add(new Account { Email = email, Code = code, Orders = answer.orderInfo, Products = answer.features });
                Save(store);
            }
        }

        private Store Load()
        {
            lock (this)
            {
                return File.Exists(StorePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(StorePath)) : new Store();
            }
        }

        private void Save(Store store)
        {
            File.WriteAllText(StorePath, JsonConvert.SerializeObject(store, Formatting.Indented));
        }

        /// <summary>
        /// The licence server's answer.
        /// </summary>
        private class Answer
        {
            public string error { get; set; }
            public List<OrderInfo> orders { get; set; } = new List<OrderInfo>();
            public List<ProductConifginfo> products { get; set; } = new List<ProductConifginfo>();
            public List<OrderInfomation> orderInfo { get; set; } = new List<OrderInfomation>();
            public List<CurrentExpiredFeature> features { get; set; } = new List<CurrentExpiredFeature>();
        }

        private class Account
        {
            public string Email { get; set; }
            public string Code { get; set; }
            public List<OrderInfomation> Orders { get; set; } = new List<OrderInfomation>();
            public List<CurrentExpiredFeature> Products { get; set; } = new List<CurrentExpiredFeature>();
        }

        private class Store
        {
            public List<Account> Accounts { get; set; } = new List<Account>();
            public Dictionary<string, int> UsedTimes { get; set; } = new Dictionary<string, int>();
        }
    }
}
