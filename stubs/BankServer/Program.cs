// Stands in for the bank's server: the HTTP routes the app calls, answering {Status, Data, Message}.

namespace NorvoNix.BankServer;

public record Response(int Status, object Data, string Message);

public static class BankServerApp
{
    public static void Main(string[] args)
    {
        var port = int.TryParse(Environment.GetEnvironmentVariable("NORVONIX_SERVER_PORT"), out var p) ? p : 5080;
        Build(port, null, args).Run();
    }

    // port 0 picks a free port (read app.Urls after StartAsync); the state is Bank.Current / app.Services.GetRequiredService<Bank>().
    public static WebApplication Build(int port, string seedPath = null, string[] args = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args ?? [], ContentRootPath = AppContext.BaseDirectory });
        if (string.IsNullOrEmpty(builder.Configuration["urls"])) builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o => { o.SerializerOptions.PropertyNamingPolicy = null; o.SerializerOptions.IncludeFields = true; });
        builder.Services.Configure<RouteHandlerOptions>(o => o.ThrowOnBadRequest = true);
        var b = Bank.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
        builder.Services.AddSingleton(b);
        var app = builder.Build();

        app.Use(async (ctx, next) =>
        {
            try { await next(); }
            catch (Exception e) when (e is Refus || e is BadHttpRequestException)
            {
                var code = e is Refus r ? r.Code : 400;
                ctx.Response.StatusCode = code;
                await ctx.Response.WriteAsJsonAsync(new Response(code, null, e is Refus ? e.Message : "Bad request"));
            }
        });

        Response Ok(Func<object> f) { lock (b) return new Response(200, f(), null); }
        Customer U(HttpContext c) => b.Auth(c.Request.Headers.Authorization);

        app.MapPost("/Authenticate/login", (Req q) => Ok(() => b.Login(q)));
        app.MapPost("/Authenticate/AddTerminal", (Req q) => Ok(() => b.AddTerminal(q)));
        app.MapPost("/Authenticate/ConfirmTerminal", (Req q) => Ok(() => b.ConfirmTerminal(q)));
        app.MapPost("/Authenticate/Register", (Req q) => Ok(() => b.Register(q)));
        app.MapPost("/Authenticate/ChangePassword", (HttpContext c, Req q) => Ok(() => b.ChangePassword(U(c), q)));
        app.MapPost("/Authenticate/ChangePin", (HttpContext c, Req q) => Ok(() => b.ChangePin(U(c), q)));
        app.MapGet("/Accounts/GetAccoutType", () => Ok(() => b.AccountTypes));
        app.MapGet("/Accounts/ListAccout", (HttpContext c, string UserId) => Ok(() => b.ListAccout(U(c), UserId)));
        app.MapPost("/Accounts/AccoutHistoryFromBank", (HttpContext c, Req q) => Ok(() => b.HistoryOf(U(c), q)));
        app.MapPost("/Accounts/AddBankAccountStepOne", (HttpContext c, Req q) => Ok(() => b.AddBankAccountStepOne(U(c), q)));
        app.MapPost("/Accounts/AddBankAccountStepTwo", (HttpContext c, Req q) => Ok(() => b.AddBankAccountStepTwo(U(c), q)));
        app.MapPost("/Retrait/Init", (HttpContext c, Req q) => Ok(() =>
            b.Init(U(c), "R", q.AgentId, q.AccountNumber, q.AccountTypesId, q.Amount, q.PhoneNumber, $"Retrait {q.CurrencyIso} {q.PhoneNumber} {q.Motif}")));
        app.MapPost("/Retrait/Make", (HttpContext c, Req q) => Ok(() => b.Make(U(c), "R", q.RetraitId, q.Motif)));
        app.MapPost("/Airetimes/Init", (HttpContext c, Req q) => Ok(() =>
            b.Init(U(c), "A", q.UserId, q.DebitAccountNumber, q.DebitAccountTypeId, q.Amount, q.PhoneBeneficiaire, $"Credit {q.ChannelName} {q.PhoneBeneficiaire}")));
        app.MapPost("/Airetimes/Make", (HttpContext c, Req q) => Ok(() => b.Make(U(c), "A", q.OrderID, q.Code)));
        app.MapPost("/Versement/Init", (HttpContext c, Req q) => Ok(() =>
            b.Init(U(c), "V", q.UserId, q.AccountNumber, q.TypeaccountId, q.MontantTransaction, q.PhoneDebit, $"Versement {q.MobileMoney} {q.PhoneDebit} {q.Reason}")));
        app.MapPost("/Versement/Make", (HttpContext c, Req q) => Ok(() => b.Make(U(c), "V", q.TransactionId, q.OtpConfirmation)));
        return app;
    }
}
