/*
 * Fills a PDF form template with e-contract, client, plan, address and order data, and writes the
 * result to a per-contract file in the configured output directory. Both public methods choose the
 * English or Arabic template by language, load it into a Spire PdfDocument, pass it to FillFields,
 * and save it as "Contract_<id>.pdf". FillFields goes through every form field and sets its text
 * from a switch on the field name. Small helpers below format names, addresses, prices and plan
 * benefits. GetEContractPdfData reuses an existing output file and returns an open stream to it,
 * while GenerateEContractPdf writes the file on every call and returns nothing.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;
using TorroRex.Services.Base;
using TorroRex.Services.Services.Contracts;
using Spire.Pdf;
using Spire.Pdf.Widget;
using System;
using System.IO;

namespace TorroRex.Services.Services
{
    /// <summary>
    /// PdfConfig supplies the output directory and the English and Arabic template paths that both
    /// public methods use.
    /// </summary>
    public class PdfService : BaseService, IPdfService
    {
        // English FormFields
        private const string ECONTRACT_ID = "E-Contract ID";
        /// <summary>
        /// Names of the text fields in the English template, matched against each field's Name in
        /// FillFields; any field whose name matches no case is cleared.
        /// </summary>
        private const string CUSTOMER_DECLARATION = "Customer_Declaration";
        private const string CONTACT_NUMBER = "Contact_Number";
        private const string EMAIL_ID = "Email_ID";
        private const string MOBILE_NUMBER = "Mobile_Number";
        private const string BENEFITS = "Benefits";
        private const string BUNDLE_SIM = "Bundle_SIM";
        private const string NUMBER_FEES = "Number_Fees";
        private const string BUNDLE_NAME = "Bundle_Name";
        private const string ADDRESS = "Address";
        private const string CUSTOMER_NAME = "Customer_Name";
        private const string ID_TYPE = "Identity_Type";
        private const string PERSONAL_ID = "Identity_ID";
        private const string NATIONALITY = "Nationality";
        private const string ICCID = "Serial_Number";
        private const string UNKNOWN_4 = "Text35";
        private const string SERVICE_TYPE = "Service_Type";
        private const string EMLOYEE_FULL_NAME = "Full_Name";
        private const string EMLOYEE_USER_NAME = "User_Name";
        private const string EMPLOYEE_CODE = "Code";
        private const string DATE = "Date";

        // Arabic FormFields
        private const string ECONTRACT_ID_AR = "E-Contract ID";
        /// <summary>
        /// The Arabic template uses the same field names, so these strings equal their English
        /// counterparts; in FillFields the `when` guard on the language decides which case applies,
        /// not the string.
        /// </summary>
        private const string CUSTOMER_DECLARATION_AR = "Customer_Declaration";
        private const string CONTACT_NUMBER_AR = "Contact_Number";
        private const string EMAIL_ID_AR = "Email_ID";
        private const string MOBILE_NUMBER_AR = "Mobile_Number";
        private const string BENEFITS_AR = "Benefits";
        private const string BUNDLE_SIM_AR = "Bundle_SIM";
        private const string NUMBER_FEES_AR = "Number_Fees";
        private const string BUNDLE_NAME_AR = "Bundle_Name";
        private const string ADDRESS_AR = "Address";
        private const string CUSTOMER_NAME_AR = "Customer_Name";
        private const string ID_TYPE_AR = "Identity_Type";
        private const string PERSONAL_ID_AR = "Identity_ID";
        private const string NATIONALITY_AR = "Nationality";
        private const string ICCID_AR = "Serial_Number";
        private const string UNKNOWN_4_AR = "Text35";
        private const string SERVICE_TYPE_AR = "Service_Type";

        /// <summary>
        /// Custom format for the contract creation date: four-digit year, two-digit month and
        /// two-digit day, separated by dashes.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd";

        /// <summary>
        /// Resolved once in the constructor; GetRequiredService throws InvalidOperationException if
        /// no ILogger&lt;PdfService&gt; is registered, so the service cannot be built without
        /// logging.
        /// </summary>
        private readonly ILogger<PdfService> _logger;

        public PdfService(IServiceProvider serviceProvider) : base(serviceProvider)
        {
            _logger = serviceProvider.GetRequiredService<ILogger<PdfService>>();
        }

        /// <summary>
        /// Returns a stream over the filled contract PDF, and builds the file first only when it
        /// does not exist yet. FileMode.Open with this constructor gives read-write access. The
        /// caller owns the stream and must dispose it, and the file stays open until then.
        /// </summary>
        public FileStream GetEContractPdfData(ServiceLanguage language, EContract contract, PrimaryPlan plan, Client client,
                                              ClientAddress address, OtoOrder order, bool isCitizen, Nationality nationality)
        {
            // The output name depends only on ContractId, so contract id "123" always maps to
            // Contract_123.pdf in either language; whichever language produced the file first is
            // what later calls get back.
            string outputFilename = "Contract_" + contract.ContractId + ".pdf";

            _logger.LogTrace("Forming PDF: " + outputFilename + " for client " + client.Email);

            string outputFilePath = Path.Combine(PdfConfig.OutputDirectory,
                                                 outputFilename);

            // Early return reuses a file made earlier without reloading the template or refilling
            // fields, so client or plan data changed after the first call does not reach the file
            // through this method.
            if (File.Exists(outputFilePath))
            {
                return new FileStream(outputFilePath,
                                        FileMode.Open);
            }

            _logger.LogTrace("OUTPUT PDF: " + outputFilePath + " for client " + client.Email);

            // The document is disposed when the using block ends; the returned FileStream is
            // opened on the saved file, not on the document, so it stays usable afterwards.
            using (PdfDocument doc = new PdfDocument())
            {
                // Language En selects InputFileName; any other value, including Ar, selects
                // InputFileNameAr.
                doc.LoadFromFile(language == ServiceLanguage.En ? PdfConfig.InputFileName : PdfConfig.InputFileNameAr);
                _logger.LogTrace("Loaded  form from : {dir}", PdfConfig?.InputFileName);
                FillFields(language, doc, contract, client, plan, address, order, isCitizen, nationality);
                doc.SaveToFile(outputFilePath);
                _logger.LogTrace("Saved filled PDF : {dir}", PdfConfig?.InputFileName);

                return new FileStream(outputFilePath,
                                       FileMode.Open);
            }
        }

        /// <summary>
        /// Runs the same load, fill and save steps as GetEContractPdfData but does not check for an
        /// existing file, so each call rebuilds the file from the current arguments.
        /// </summary>
        public void GenerateEContractPdf(ServiceLanguage language, EContract contract, PrimaryPlan plan, Client client,
                                               ClientAddress address, OtoOrder order, bool isCitizen, Nationality nationality)
        {
            string outputFilename = "Contract_" + contract.ContractId + ".pdf";

            _logger.LogTrace("Generate - Forming PDF: {name}", outputFilename);

            string outputFilePath = Path.Combine(PdfConfig.OutputDirectory,
                                                 outputFilename);

            _logger.LogTrace("Generate - OUTPUT PDF: {finalname}", outputFilePath);

            using (PdfDocument doc = new PdfDocument())
            {
                doc.LoadFromFile(language == ServiceLanguage.En ? PdfConfig.InputFileName : PdfConfig.InputFileNameAr);
                _logger.LogTrace("Generate - Loaded  form from : {dir}", PdfConfig?.InputFileName);
                FillFields(language, doc, contract, client, plan, address, order, isCitizen, nationality);
                doc.SaveToFile(outputFilePath);
                _logger.LogTrace("Generate - Saved filled PDF : " + outputFilePath + " for client " + client.Email);
            }

        }

        /// <summary>
        /// Sets the text of every field in the loaded form. Each field is written once: matched
        /// names get computed values and all others get an empty string, so no template default
        /// text is left in place.
        /// </summary>
        private void FillFields(ServiceLanguage language,
                                  PdfDocument doc,
                                  EContract contract,
                                  Client client,
                                  PrimaryPlan plan,
                                  ClientAddress address,
                                  OtoOrder order,
                                  bool isCitizen,
                                  Nationality nationality)
        {

            // The template must contain a form; if doc.Form is not a PdfFormWidget, formWidget is
            // null and the loop below throws NullReferenceException.
            PdfFormWidget formWidget = doc.Form as PdfFormWidget;
            _logger.LogTrace("FILLFORM: {doc}", formWidget?.FieldsWidget);
            // The foreach variable type makes C# cast each field to PdfTextBoxFieldWidget, so the
            // template is expected to hold only text boxes; a checkbox or other widget type throws
            // InvalidCastException.
            foreach (PdfTextBoxFieldWidget textField in formWidget.FieldsWidget.List)
            {
                string fieldValue;
                // Every English and Arabic label carries a language guard. If language is neither
                // En nor Ar, no guarded case matches and those fields fall to default and become
                // empty, while the four unguarded employee and date cases still run and return
                // empty strings from their own discard arm.
                switch (textField.Name)
                {
                    case ECONTRACT_ID when language == ServiceLanguage.En:
                    case ECONTRACT_ID_AR when language == ServiceLanguage.Ar:
                        fieldValue = contract.ContractId;
                        break;
                    case CUSTOMER_DECLARATION when language == ServiceLanguage.En:
                    case CUSTOMER_DECLARATION_AR when language == ServiceLanguage.Ar:
                        fieldValue = contract.CreatedAt.ToString(DATE_FORMAT);
                        break;
                    case CONTACT_NUMBER when language == ServiceLanguage.En:
                    case CONTACT_NUMBER_AR when language == ServiceLanguage.Ar:
                        fieldValue = client.PhoneNumber;
                        break;
                    case EMAIL_ID when language == ServiceLanguage.En:
                    case EMAIL_ID_AR when language == ServiceLanguage.Ar:
                        // Prefers the communication email; a null, empty or whitespace-only value
                        // such as "  " falls back to the account Email.
                        fieldValue = string.IsNullOrWhiteSpace(client.CommunicationEmail) ? client.Email : client.CommunicationEmail;
                        break;
                    case MOBILE_NUMBER when language == ServiceLanguage.En:
                    case MOBILE_NUMBER_AR when language == ServiceLanguage.Ar:
                        fieldValue = contract.SelectedMsisdn;
                        break;
                    case BENEFITS when language == ServiceLanguage.En:
                    case BENEFITS_AR when language == ServiceLanguage.Ar:
                        fieldValue = GetBenefits(plan, language);
                        break;
                    case BUNDLE_SIM when language == ServiceLanguage.En:
                    case BUNDLE_SIM_AR when language == ServiceLanguage.Ar:
                        fieldValue = GetBundlePlusSim(contract, language);
                        break;
                    case NUMBER_FEES when language == ServiceLanguage.En:
                    case NUMBER_FEES_AR when language == ServiceLanguage.Ar:
                        fieldValue = GetNumberFees(contract, language);
                        break;
                    case BUNDLE_NAME when language == ServiceLanguage.En:
                    case BUNDLE_NAME_AR when language == ServiceLanguage.Ar:
                        // The language is checked again here because one case handles both
                        // languages.
                        fieldValue = language == ServiceLanguage.En ? plan.DisplayNameEN : plan.DisplayNameAR;
                        break;
                    case ADDRESS when language == ServiceLanguage.En:
                    case ADDRESS_AR when language == ServiceLanguage.Ar:
                        fieldValue = GetAddress(address);
                        break;
                    case CUSTOMER_NAME when language == ServiceLanguage.En:
                    case CUSTOMER_NAME_AR when language == ServiceLanguage.Ar:
                        fieldValue = GetFullName(client, language);
                        break;
                    case ID_TYPE when language == ServiceLanguage.En:
                    case ID_TYPE_AR when language == ServiceLanguage.Ar:
                        // Enum ToString returns the member name, so both templates receive the
                        // English words Citizen or Borrower.
                        fieldValue = isCitizen ? IdType.Citizen.ToString() : IdType.Borrower.ToString();
                        break;
                    case PERSONAL_ID when language == ServiceLanguage.En:
                    case PERSONAL_ID_AR when language == ServiceLanguage.Ar:
                        fieldValue = client.NationalityId;
                        break;
                    case NATIONALITY when language == ServiceLanguage.En:
                    case NATIONALITY_AR when language == ServiceLanguage.Ar:
                        fieldValue = language == ServiceLanguage.En ? nationality.NameEN : nationality.NameAR;
                        break;
                    case ICCID when language == ServiceLanguage.En:
                    case ICCID_AR when language == ServiceLanguage.Ar:
                        // A missing order, or an order whose ICCID is null, leaves the field empty
                        // instead of throwing.
                        fieldValue = order?.ICCID ?? string.Empty;
                        break;
                    // The employee and date fields have no language guard and take fixed text per
                    // language instead of data from any parameter.
                    case EMLOYEE_USER_NAME:
                        fieldValue = language switch
                        {
                            ServiceLanguage.En => "Digital",
                            ServiceLanguage.Ar => "منصة رقمية",
                            _ => string.Empty,
                        };
                        break;
                    case EMLOYEE_FULL_NAME:
                        fieldValue = language switch
                        {
                            ServiceLanguage.En => "Digital",
                            ServiceLanguage.Ar => "منصة رقمية",
                            _ => string.Empty,
                        };
                        break;
                    case EMPLOYEE_CODE:
                        fieldValue = language switch
                        {
                            ServiceLanguage.En => "76543",
                            ServiceLanguage.Ar => "76543",
                            _ => string.Empty,
                        };
                        break;

                    case DATE:
                        fieldValue = language switch
                        {
                            ServiceLanguage.En => "31/01/2022",
                            ServiceLanguage.Ar => "31/01/2022",
                            _ => string.Empty,
                        };
                        break;
                    // Catches unlisted field names and any listed name whose language guard
                    // failed.
                    default:
                        fieldValue = string.Empty;
                        break;
                }
                // Assigning an empty string clears whatever text the template held in that field.
                textField.Text = fieldValue;
            }
        }

        /// <summary>
        /// Null-conditional access turns a null client or null name parts into empty strings, so a
        /// null client yields a single space instead of an exception.
        /// </summary>
        private string GetFullName(Client client, ServiceLanguage lang)
        {
            if (lang == ServiceLanguage.En)
            {
                return client?.FirstName + " " + client?.LastName;
            }
            return client?.FirstNameAR + " " + client?.LastNameAR;
        }

        private string GetAddress(ClientAddress address)
        {
            if (address == null)
            {
                return string.Empty;
            }
            // Joins the parts with newlines in the order city, province, street, post code; null
            // parts become empty lines, so a non-null address always gives four lines.
            return address.City + '\n' + address.Province + '\n' + address.Street + '\n' + address.PostCode;
        }

        private string GetBundlePlusSim(EContract contract, ServiceLanguage language)
        {
            // Math.Round to two places uses banker's rounding by default, so a price of 2.125
            // becomes 2.12. string.Format renders the number with the current culture, which
            // decides the decimal separator. With En this gives "SAR 2.12"; any other language
            // puts the Arabic currency word first.
            return string.Format("{0} {1}", language == ServiceLanguage.En ? "SAR" : "ريال", Math.Round(contract.SelectedPlanPrice, 2));
        }

        private string GetNumberFees(EContract contract, ServiceLanguage language)
        {
            // Same formatting as GetBundlePlusSim, applied to the selected category price instead
            // of the plan price.
            return string.Format("{0} {1}", language == ServiceLanguage.En ? "SAR" : "ريال", Math.Round(contract.SelectedCategoryPrice, 2));
        }

        /// <summary>
        /// Builds seven newline-separated lines in a fixed order: DataAll, DataSocial, GigaCoins,
        /// SMSAmount, VoiceInternational, VoiceOffNet and VoiceOnNet, taken from the EN or AR
        /// properties. A null plan throws NullReferenceException, and a null property becomes an
        /// empty line.
        /// </summary>
        private string GetBenefits(PrimaryPlan plan, ServiceLanguage language)
        {
            if (language == ServiceLanguage.En)
            {
                return plan.DataAllEN + '\n'
                    + plan.DataSocialEN + '\n'
                    + plan.GigaCoinsEN + '\n'
                    + plan.SMSAmountEN + '\n'
                    + plan.VoiceInternationalEN + '\n'
                    + plan.VoiceOffNetEN + '\n'
                    + plan.VoiceOnNetEN;
            }
            return plan.DataAllAR + '\n'
                    + plan.DataSocialAR + '\n'
                    + plan.GigaCoinsAR + '\n'
                    + plan.SMSAmountAR + '\n'
                    + plan.VoiceInternationalAR + '\n'
                    + plan.VoiceOffNetAR + '\n'
                    + plan.VoiceOnNetAR;
        }
    }
}
