// Stand-in for the utility's servers: the in-memory data of the customer system, loaded from seed.json.
using System.Reflection;
using System.Text.Json;

namespace Garmenix.UtilityApi
{
    /// <summary>Everything the stand-in servers know; loaded from seed.json, changed by requests, kept for the run.</summary>
    public class SeedData
    {
        public DateTime AsOf { get; set; }
        /// <summary>What the status check answers: the API's HTTP status and, when that is 200, whether it is enabled.</summary>
        public SeedServerStatus ServerStatus { get; set; } = new();
        public List<SeedUser> Users { get; set; } = new();
        public List<SeedPerson> Persons { get; set; } = new();
        public List<SeedAccount> Accounts { get; set; } = new();
        public List<SeedOutage> Outages { get; set; } = new();
        public List<SeedStreetlight> Streetlights { get; set; } = new();
        public Dictionary<string, List<SeedDayReading>> Intervals { get; set; } = new();
        public Dictionary<string, List<SeedMonthReading>> MonthlyReadings { get; set; } = new();
        /// <summary>State names by the code the premises carry.</summary>
        public Dictionary<string, string> StateNames { get; set; } = new();
        public Dictionary<string, string> Labels { get; set; } = new();
        public Dictionary<string, string> LongLabels { get; set; } = new();
        /// <summary>Public documents (terms, bill guide) by the file name of their URL: the lines each shows.</summary>
        public Dictionary<string, List<string>> Documents { get; set; } = new();

        /// <summary>Reads the seed and moves every date by the days between its AsOf and today, so "current" stays current.</summary>
        public static SeedData Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            var data = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(path), options);
            var shift = DateTime.Today - data.AsOf.Date;
            // Months move by whole months, so no two readings land in the same month.
            var months = (DateTime.Today.Year - data.AsOf.Year) * 12 + DateTime.Today.Month - data.AsOf.Month;
            Shift(data, shift);
            foreach (var reading in data.MonthlyReadings.Values.SelectMany(x => x))
            {
                reading.Month = DateTime.ParseExact(reading.Month + "-01", "yyyy-MM-dd", null).AddMonths(months).ToString("yyyy-MM");
            }
            return data;
        }

        private static void Shift(object item, TimeSpan shift)
        {
            if (item == null || item is string)
            {
                return;
            }
            if (item is System.Collections.IDictionary dictionary)
            {
                foreach (var value in dictionary.Values)
                {
                    Shift(value, shift);
                }
                return;
            }
            if (item is System.Collections.IEnumerable list)
            {
                foreach (var value in list)
                {
                    Shift(value, shift);
                }
                return;
            }
            foreach (var property in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType == typeof(DateTime))
                {
                    property.SetValue(item, ((DateTime)property.GetValue(item)).Add(shift));
                }
                else if (property.PropertyType == typeof(DateTime?))
                {
                    var value = (DateTime?)property.GetValue(item);
                    if (value.HasValue)
                    {
                        property.SetValue(item, value.Value.Add(shift));
                    }
                }
                else if (!property.PropertyType.IsValueType && property.PropertyType != typeof(string))
                {
                    Shift(property.GetValue(item), shift);
                }
            }
        }
    }

    public class SeedServerStatus
    {
        public bool Enabled { get; set; } = true;
        public int HttpStatus { get; set; } = 200;
    }

    public class SeedUser
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PersonId { get; set; }
        public string WebUserId { get; set; }
        /// <summary>What the user may do on the accounts: "Full Access" (manages their AutoPay payments as a holder does) or "View Only".</summary>
        public string Role { get; set; }
        public List<string> Accounts { get; set; } = new();
        public List<SeedPhone> Phones { get; set; } = new();
        public SeedAddress MailingAddress { get; set; }
    }

    public class SeedPerson
    {
        public string PersonId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string IdTypeDescr { get; set; }
        public string IdLastDigits { get; set; }
        public List<SeedPhone> Phones { get; set; } = new();
        public SeedAddress MailingAddress { get; set; }
    }

    public class SeedPhone
    {
        public string Number { get; set; }
        public string Type { get; set; }
        public bool IsPreferred { get; set; }
        public string Extension { get; set; }
    }

    public class SeedAddress
    {
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Country { get; set; }
    }

    public class SeedAccount
    {
        public string AccountId { get; set; }
        public string PersonId { get; set; }
        public string CustomerClass { get; set; }
        public bool Registered { get; set; }
        /// <summary>The pay-in-person barcode value of the account (payment network biller id + account).</summary>
        public string Barcode { get; set; }
        public List<SeedPremise> Premises { get; set; } = new();
        /// <summary>Newest first; [0] is the current bill.</summary>
        public List<SeedBill> Bills { get; set; } = new();
        public decimal Balance { get; set; }
        public decimal Delinquent { get; set; }
        /// <summary>Payments are taken in cash only.</summary>
        public bool CashOnly { get; set; }
        public bool SeasonalHold { get; set; }
        public bool Disconnected { get; set; }
        /// <summary>The day service is cut for non-payment: active from then, a limit on payment dates before.</summary>
        public DateTime? SeveranceStart { get; set; }
        public List<SeedPayment> Payments { get; set; } = new();
        public List<SeedScheduledPayment> ScheduledPayments { get; set; } = new();
        public List<SeedBankAccount> BankAccounts { get; set; } = new();
        public SeedAutoPay AutoPay { get; set; } = new();
        public SeedBudgetBilling BudgetBilling { get; set; } = new();
        public SeedPaymentArrangement PaymentArrangement { get; set; } = new();
        public List<SeedAlert> Alerts { get; set; } = new();
    }

    public class SeedPremise
    {
        public string PremiseId { get; set; }
        public string Said { get; set; }
        public string MeterId { get; set; }
        public string AddressLine1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string RatePlan { get; set; }
        public DateTime RatePlanStart { get; set; }
        /// <summary>Dollars a kW of a cycle's peak demand costs; 0 on plans without a demand charge.</summary>
        public decimal DemandRate { get; set; }
        public string FullAddress => $"{AddressLine1}, {City}, {State} {Zip}";
    }

    public class SeedBill
    {
        public string BillId { get; set; }
        public DateTime BillDate { get; set; }
        public DateTime DueDate { get; set; }
        public DateTime PeriodStart { get; set; }
        public DateTime PeriodEnd { get; set; }
        public decimal Amount { get; set; }
        public List<SeedBillService> Services { get; set; } = new();
    }

    public class SeedBillService
    {
        public string Said { get; set; }
        public decimal Amount { get; set; }
    }

    public class SeedPayment
    {
        public string ReferenceId { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string Method { get; set; }
        public string Status { get; set; }
    }

    public class SeedScheduledPayment
    {
        public string ReferenceId { get; set; }
        public DateTime Date { get; set; }
        public decimal Amount { get; set; }
        public string BankAccountNumber { get; set; }
        public string RoutingNumber { get; set; }
        public string PaymentType { get; set; }
        public string Source { get; set; }
        public string WebUserId { get; set; }
    }

    public class SeedBankAccount
    {
        public string AccountNumber { get; set; }
        public string RoutingNumber { get; set; }
        public string PaymentType { get; set; }
        public bool LastUsed { get; set; }
    }

    public class SeedAutoPay
    {
        public bool Enrolled { get; set; }
        public string AutoPayId { get; set; }
        public string PaymentType { get; set; }
        public string RoutingNumber { get; set; }
        public string AccountNumber { get; set; }
        public string Source { get; set; }
        public string Name { get; set; }
        public DateTime? ScheduledDate { get; set; }
        public bool Paused { get; set; }
    }

    public class SeedBudgetBilling
    {
        public bool Enrolled { get; set; }
        public bool Eligible { get; set; }
        public decimal Amount { get; set; }
    }

    public class SeedPaymentArrangement
    {
        public bool Eligible { get; set; }
        public string Reason { get; set; }
        public bool Active { get; set; }
        public List<int> Installments { get; set; } = new();
        public int AgreedInstallments { get; set; }
        public decimal InstallmentAmount { get; set; }
        public int RemainingInstallments { get; set; }
        public string ReferenceId { get; set; }
    }

    public class SeedAlert
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }

    public class SeedOutage
    {
        public string IncidentId { get; set; }
        public List<string> PremiseIds { get; set; } = new();
        public string Status { get; set; }
        public DateTime PowerOff { get; set; }
        public DateTime Etr { get; set; }
        public string Cause { get; set; }
        public string CrewStatus { get; set; }
        public int CustomersAffected { get; set; }
        public bool Extended { get; set; }
        public string Source { get; set; }
        /// <summary>Reports made against this outage: ticket ids with the phone given.</summary>
        public List<SeedTicket> Tickets { get; set; } = new();
    }

    public class SeedTicket
    {
        public string TicketId { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public DateTime Created { get; set; }
    }

    public class SeedStreetlight
    {
        public string TicketId { get; set; }
        public string Location { get; set; }
        public string Problem { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public DateTime Created { get; set; }
    }

    public class SeedDayReading
    {
        public DateTime Date { get; set; }
        public List<decimal> Kwh { get; set; } = new();
    }

    public class SeedMonthReading
    {
        public string Month { get; set; }
        public decimal Kwh { get; set; }
    }
}
