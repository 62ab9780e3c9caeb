/*
 * Plain data classes that are filled by the UI or deserialized from the server's JSON. They have
 * no behaviour; the view models read and send their properties.
 */
using System;
using System.Collections.ObjectModel;

namespace NorvoNix
{
    /// <summary>
    /// During registration, step one fills PhoneNumber and step two fills AccountNumber. Adding an
    /// account sends AccountNumber and AccountTypeId.
    /// </summary>
    public class Account
    {
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public decimal Balance { get; set; }
        public AccountType AccountType { get; set; }
        public int AccountTypeId { get; set; }
        public string GradeId { get; set; }
        public string ProvidersId { get; set; }
        public string PhoneNumber { get; set; }
    }

    /// <summary>
    /// Id is sent to the server as AccountTypeId; Register02ViewModel matches Libelle against the
    /// type name the user typed.
    /// </summary>
    public class AccountType
    {
        public int Id { get; set; }
        public string Libelle { get; set; }
    }

    public class HistoriqueBank
    {
        public string Libelle { get; set; }
        public DateTime DateMouvement { get; set; }
        public decimal Montant { get; set; }
        public string Sens { get; set; }
        public string Color { get; set; }
    }

    public class OperateurMobileMoney
    {
        public string Nom { get; set; }
        public string Logo { get; set; }
        public string Sigle { get; set; }
        public string Abr { get; set; }
    }

    public class Transaction
    {
        public string Id { get; set; }
        public decimal Amount { get; set; }
        public decimal FromFees { get; set; }
        public decimal FromComm { get; set; }
        public decimal MontantNet { get; set; }
        public string PhoneBeneficiaire { get; set; }
    }

    /// <summary>
    /// The server's reply envelope. Data is an object, so callers either take its text and treat
    /// empty as failure, or deserialize that text again to get typed data.
    /// </summary>
    public class Response
    {
        public int Status { get; set; }
        public object Data { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Has the same fields as Session, apart from Session using PhoneNumber where this class uses
    /// Phone.
    /// </summary>
    public class LoginResponse
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Phone { get; set; }
        public string Token { get; set; }
        public string Expiration { get; set; }
    }

    public class ApplicationUser
    {
        public string IdentityType { get; set; }
        public string IdentityNumber { get; set; }
        public string AgentCode { get; set; }
    }

    public class Menu
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public string Key { get; set; }
    }

    /// <summary>
    /// Groups menu entries under a title; SubMenuItems is observable so a bound list follows
    /// changes to it.
    /// </summary>
    public class GroupMenu
    {
        public string Title { get; set; }
        public ObservableCollection<Menu> SubMenuItems { get; set; }
    }
}
