// Stands in for the bank's core system behind its server: customers, terminals, accounts, history, OTP by SMS, orders.
using System.Globalization;
using System.Security.Cryptography;
using System.Text.Json;

namespace NorvoNix.BankServer;

public class Refus(int code, string message) : Exception(message) { public int Code = code; }

public class AccountType { public int Id; public string Libelle; }
public class Account { public string AccountName, AccountNumber; public decimal Balance; public AccountType AccountType; public int AccountTypeId; public string GradeId, ProvidersId, PhoneNumber; }
public class Mouvement { public string Libelle; public DateTime DateMouvement; public decimal Montant; public string Sens; }
public class Transaction { public string Id; public decimal Amount, FromFees, FromComm, MontantNet; public string PhoneBeneficiaire; }
public class Customer { public string Id, FirstName, LastName, Phone, Password, Pin, IdentityType, IdentityNumber; public List<string> Accounts = new(), Certificats = new(); }
class Order { public string Kind, UserId, Libelle; public Account Account; public Transaction T; }

// Every payload the app sends, read case-insensitively (names as the callers write them).
public class Req
{
    public string Phone, Password, Certificat, IdentityType, IdentityNumber, Otp, AccountNumber, AgentCode, UserId, AgentId,
        OldPassword, NewPassword, OldPin, NewPin, SourceAccountReference,
        PhoneNumber, Amount, Motif, CurrencyIso, RetraitId,
        ChannelName, PhoneBeneficiaire, DebitAccountNumber, OrderID, Code,
        MobileMoney, PhoneDebit, MontantTransaction, Reason, TransactionId, OtpConfirmation;
    public int AccountTypeId, AccountTypesId, DebitAccountTypeId, TypeaccountId, SourceAccountTypeId;
}

public class Bank
{
    public static readonly JsonSerializerOptions Opts = new() { PropertyNameCaseInsensitive = true, IncludeFields = true };
    public static Bank Current;
    public List<AccountType> AccountTypes;
    public List<string> AgentCodes;
    public List<Customer> Customers;
    public List<Account> Accounts;
    public Dictionary<string, List<Mouvement>> History = new();
    public List<Req> Pending = new();
    readonly Dictionary<string, string> otps = new(), sms = new(), tokens = new();
    readonly Dictionary<string, Order> orders = new();

    public static Bank Load(string path)
    {
        var b = JsonSerializer.Deserialize<Bank>(File.ReadAllText(path), Opts);
        foreach (var a in b.Accounts) a.AccountType = b.AccountTypes.First(t => t.Id == a.AccountTypeId);
        return Current = b;
    }

    // Last OTP sent by SMS to this phone (for tests).
    public string LastOtp(string phone) { lock (this) return sms.GetValueOrDefault(phone); }

    void SendOtp(string key, string phone)
    {
        var o = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4");
        otps[key] = sms[phone] = o;
        Console.WriteLine($"SMS to {phone}: {o}");
    }

    void CheckOtp(string key, string otp)
    {
        if (!otps.Remove(key, out var o) || o != otp) throw new Refus(400, "Invalid or expired OTP");
    }

    static string Rand() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));

    public Customer Auth(string header)
    {
        var token = header != null && header.StartsWith("Bearer ") ? header[7..] : "";
        if (!tokens.TryGetValue(token, out var id)) throw new Refus(401, "Unauthorized");
        return Customers.First(c => c.Id == id);
    }

    static void Same(Customer c, string userId) { if (userId != c.Id) throw new Refus(403, "Forbidden"); }

    Customer Check(Req q, bool identity)
    {
        var c = Customers.Find(x => x.Phone == q.Phone);
        if (c == null || c.Password != q.Password) throw new Refus(401, "Incorrect phone number or password");
        if (identity && c.IdentityNumber != q.IdentityNumber) throw new Refus(400, "Identity number does not match");
        return c;
    }

    public object Login(Req q)
    {
        var c = Check(q, false);
        if (!c.Certificats.Contains(q.Certificat ?? "")) throw new Refus(401, "This terminal is not registered for this phone number");
        var token = Rand();
        tokens[token] = c.Id;
        return new { UserId = c.Id, c.FirstName, c.LastName, c.Phone, Token = token, Expiration = DateTime.Now.AddHours(8).ToString("s") };
    }

    public string AddTerminal(Req q)
    {
        var c = Check(q, true);
        SendOtp("term:" + c.Phone, c.Phone);
        return "OTP sent by SMS to " + c.Phone;
    }

    public string ConfirmTerminal(Req q)
    {
        var c = Check(q, true);
        CheckOtp("term:" + c.Phone, q.Otp);
        var cert = Rand();
        c.Certificats.Add(cert);
        return cert;
    }

    public string Register(Req q)
    {
        if (string.IsNullOrEmpty(q.Phone) || string.IsNullOrEmpty(q.IdentityNumber) || string.IsNullOrEmpty(q.AccountNumber)) throw new Refus(400, "Missing field");
        if (Customers.Any(c => c.Phone == q.Phone) || Pending.Any(p => p.Phone == q.Phone)) throw new Refus(409, "This phone number is already known");
        if (!AccountTypes.Any(t => t.Id == q.AccountTypeId)) throw new Refus(400, "Unknown account type");
        if (!string.IsNullOrEmpty(q.AgentCode) && !AgentCodes.Contains(q.AgentCode)) throw new Refus(400, "Unknown agent code");
        Pending.Add(q);
        return "Your request is recorded; the bank will contact you at " + q.Phone;
    }

    public string ChangePassword(Customer c, Req q)
    {
        Same(c, q.UserId);
        if (c.Password != q.OldPassword) throw new Refus(400, "Incorrect old password");
        if (string.IsNullOrEmpty(q.NewPassword)) throw new Refus(400, "Missing new password");
        c.Password = q.NewPassword;
        return "Password changed";
    }

    public string ChangePin(Customer c, Req q)
    {
        Same(c, q.UserId);
        if (c.Pin != q.OldPin) throw new Refus(400, "Incorrect old PIN");
        if (q.NewPin?.Length != 4 || !q.NewPin.All(char.IsDigit)) throw new Refus(400, "The PIN must be 4 digits");
        c.Pin = q.NewPin;
        return "PIN changed";
    }

    public List<Account> ListAccout(Customer c, string userId)
    {
        Same(c, userId);
        return Accounts.Where(a => c.Accounts.Contains(a.AccountNumber)).ToList();
    }

    Account Mine(Customer c, string number, int typeId) =>
        Accounts.Find(a => a.AccountNumber == number && a.AccountTypeId == typeId && c.Accounts.Contains(number)) ?? throw new Refus(404, "Unknown account");

    public List<Mouvement> HistoryOf(Customer c, Req q) =>
        History.GetValueOrDefault(Mine(c, q.SourceAccountReference, q.SourceAccountTypeId).AccountNumber, new()).OrderByDescending(m => m.DateMouvement).ToList();

    Account ToAttach(Customer c, Req q)
    {
        Same(c, q.UserId);
        var a = Accounts.Find(x => x.AccountNumber == q.AccountNumber && x.AccountTypeId == q.AccountTypeId && x.PhoneNumber == c.Phone)
            ?? throw new Refus(404, "No account of this type and number for this customer");
        if (c.Accounts.Contains(a.AccountNumber)) throw new Refus(409, "This account is already attached");
        return a;
    }

    public Account AddBankAccountStepOne(Customer c, Req q)
    {
        var a = ToAttach(c, q);
        SendOtp("acc:" + a.AccountNumber, c.Phone);
        return a;
    }

    public Account AddBankAccountStepTwo(Customer c, Req q)
    {
        var a = ToAttach(c, q);
        CheckOtp("acc:" + a.AccountNumber, q.Otp);
        c.Accounts.Add(a.AccountNumber);
        return a;
    }

    // Kind: "R" Retrait (debit), "A" Airetimes (debit), "V" Versement (credit, confirmed by an OTP sent to the paying phone).
    public Transaction Init(Customer c, string kind, string userId, string number, int typeId, string amount, string phone, string libelle)
    {
        Same(c, userId);
        var a = Mine(c, number, typeId);
        if (!decimal.TryParse(amount, NumberStyles.Number, CultureInfo.InvariantCulture, out var m) || m <= 0) throw new Refus(400, "Invalid amount");
        if (string.IsNullOrEmpty(phone)) throw new Refus(400, "Missing phone number");
        var f = Math.Max(100, Math.Round(m / 100));
        if (kind != "V" && a.Balance < m + f) throw new Refus(400, "Insufficient balance");
        var t = new Transaction { Id = Guid.NewGuid().ToString("N"), Amount = m, FromFees = f, MontantNet = m + f, PhoneBeneficiaire = phone };
        orders[t.Id] = new Order { Kind = kind, UserId = c.Id, Libelle = libelle, Account = a, T = t };
        if (kind == "V") SendOtp("ver:" + t.Id, phone);
        return t;
    }

    public Transaction Make(Customer c, string kind, string id, string secret)
    {
        if (id == null || !orders.TryGetValue(id, out var o) || o.Kind != kind || o.UserId != c.Id) throw new Refus(404, "Unknown transaction");
        var t = o.T;
        var row = new Mouvement { Libelle = o.Libelle, DateMouvement = DateTime.Now };
        if (kind == "V")
        {
            orders.Remove(id);
            CheckOtp("ver:" + id, secret);
            o.Account.Balance += t.Amount;
            (row.Montant, row.Sens) = (t.Amount, "C");
        }
        else
        {
            if (c.Pin != secret) throw new Refus(400, "Incorrect PIN");
            if (o.Account.Balance < t.MontantNet) throw new Refus(400, "Insufficient balance");
            orders.Remove(id);
            o.Account.Balance -= t.MontantNet;
            (row.Montant, row.Sens) = (t.MontantNet, "D");
        }
        if (!History.ContainsKey(o.Account.AccountNumber)) History[o.Account.AccountNumber] = new();
        History[o.Account.AccountNumber].Add(row);
        return t;
    }
}
