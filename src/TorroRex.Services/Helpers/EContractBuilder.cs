/*
 * Builds the ordered list of titled sections that make up a mobile subscription contract, in
 * English or Arabic. There are two forms: a draft built from the chosen plan and number before any
 * contract record exists, and a final contract built from a stored contract record plus client
 * identity, commitment and extra SIM data. Both builders make a new list on each call and append
 * sections in a fixed order. Every title and body goes through GetByLanguage, which returns one
 * text of an English/Arabic pair. Both builders share GetBenefits for plan allowances and
 * GetOfferTerms for plan-specific terms, but each writes its own service terms text inline. The
 * only static members are the paired labels and one formatting character, and nothing here assigns
 * to them, so calls do not depend on each other or on call order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorroRex.Entities;
using TorroRex.Entities.API.Models.PlanModels.Base;
using TorroRex.Entities.API.Models.EContractModels;
using TorroRex.Entities.API.Models.CommitmentModels;
using TorroRex.Entities.Database.Models;
using TorroRex.Entities.Enums;

namespace TorroRex.Services.Helpers
{
    /// <summary>
    /// Each public builder returns a new List&lt;EContractSectionDTO&gt;, so a caller can change
    /// the result without affecting later calls. This class sets only Name and Content on each
    /// section. The Name is a display title taken from the label pairs below. Sections are told
    /// apart only by that title and by their position in the list.
    /// </summary>
    public static class EContractBuilder
    {
        
         /// <summary>
         /// English section titles. Each has an _AR partner with the same stem, and every use
         /// passes both to GetByLanguage. A new section title therefore needs both constants, or
         /// the Arabic document will get whatever text is passed in its place.
         /// </summary>
         private static readonly string CUSTOMER_NAME = "Customer Name";
        /// <summary>
        /// Used only by BuildEContractDraft, whose first section holds the caller-supplied draft
        /// identifier. The final builder uses CONTRACT_ID instead.
        /// </summary>
        private static readonly  string CONTRACT_DRAFT_ID = "eContract Draft ID";
        /// <summary>
        /// Used only by BuildEContract, which titles the section holding the stored contract's
        /// ContractId.
        /// </summary>
        private static readonly string CONTRACT_ID = "eContract ID";
        /// <summary>
        /// Titles the address section in both builders. Its content is either the four address
        /// parts on separate lines or the fixed text "NA".
        /// </summary>
        private static readonly string ADDRESS = "Address";
        private static readonly string OFFER_DETAILS = "Offer Details";
        private static readonly string BENEFITS = "Benefits";
        /// <summary>
        /// Titles the fees section. In the draft it shows two rounded amounts. In the final
        /// contract it also shows the MSISDN, the number tier and the commitment period.
        /// </summary>
        private static readonly string SERVICE_FEES = "Service Fees & Charges";
        /// <summary>
        /// GetOfferTerms uses this title in all three of its branches, so only the body text
        /// changes with the plan kind.
        /// </summary>
        private static readonly string OFFER_TERMS = "Offer Terms";
        private static readonly string CUSTOMER_INFORMATION = "Customer Information";
        private static readonly string EMPLOYEE_DATA = "Employee Data";
        /// <summary>
        /// Titles a section that repeats only the first two numbered clauses. The full clause list
        /// follows under READ_MORE.
        /// </summary>
        private static readonly string SERVICE_TERMS = "Service Terms";
        /// <summary>
        /// Titles the section holding the full numbered terms. Both builders add it right after the
        /// SERVICE_TERMS section.
        /// </summary>
        private static readonly string READ_MORE = "Read more";
        /// <summary>
        /// Used only by BuildEContract. It adds the extra SIM section on every call, whether or not
        /// an extra SIM order was passed.
        /// </summary>
        private static readonly string EXTRA_SIM = "Extra SIM";
        /// <summary>
        /// Appended to the number-fee line when hasCommitment is true. It is added next to the fee,
        /// so the amount stays visible rather than being replaced by zero.
        /// </summary>
        private static readonly string HAS_COMMIT = "(Free with Commitment)";

        

        /// <summary>
        /// Arabic partners of the English titles, declared in the same order. They are read only
        /// when the language is ServiceLanguage.Arabic, because GetByLanguage falls back to English
        /// for every other value.
        /// </summary>
        private static readonly string CUSTOMER_NAME_AR = "اسم الزبون";
        private static readonly string CONTRACT_DRAFT_ID_AR = "رقم العقد";
        private static readonly string CONTRACT_ID_AR = "رقم العقد";
        private static readonly string ADDRESS_AR = "العنوان";
        private static readonly string OFFER_DETAILS_AR = "تفاصيل العرض";
        private static readonly string BENEFITS_AR = "ميزات الباقة";
        private static readonly string SERVICE_FEES_AR = "رسوم وتكاليف الخدمة";
        private static readonly string OFFER_TERMS_AR = "شروط العرض";
        private static readonly string CUSTOMER_INFORMATION_AR = "معلومات العميل";
        private static readonly string EMPLOYEE_DATA_AR = "بيانات الموظف";
        private static readonly string SERVICE_TERMS_AR = "الشروط والأحكام للاشتراك بالخدمة";
        private static readonly string READ_MORE_AR = "اقرأ أكثر";
        private static readonly string EXTRA_SIM_AR = "الشريحة الاضافية";
        /// <summary>
        /// Arabic commitment note. In both Arabic fee lines it goes between the currency word and
        /// the direction mark that comes before the number-fee amount.
        /// </summary>
        private static readonly string HAS_COMMIT_AR = "(مجاني مع الالتزام)";
    
        /// <summary>
        /// Code point 8206 is U+200E, the Unicode left-to-right mark. It is an invisible character
        /// with strong left-to-right direction. It is placed just before each rounded amount in the
        /// Arabic fee lines, so the bidirectional algorithm has a left-to-right anchor next to the
        /// digits when it orders them against the nearby Arabic words, colon and commitment note.
        /// It is not readonly, but nothing in this class assigns to it.
        /// </summary>
        static char MIXED_FIXER = (char)8206;

        /// <summary>
        /// Builds a contract preview with ten sections. Any of plan, numberCategory, client and
        /// address may be null where they are read with ?. inside text. However, GetBenefits reads
        /// plan directly and GetOfferTerms reads planDb directly, so both must be non-null or a
        /// NullReferenceException is thrown. contractId and selectedMsisdn are copied without
        /// change. Any language other than English or Arabic gets English text.
        /// </summary>
        public static List<EContractSectionDTO> BuildEContractDraft(GenericPlanModel plan, NumberCategoryMapping numberCategory,
            Client client, string selectedMsisdn, string contractId, PrimaryPlan planDb, 
            bool hasCommitment=false, ServiceLanguage language = ServiceLanguage.English, ClientAddress address = null)
        {
            // The section order in the result is the order of the Add calls below. This class
            // never sorts or reorders the list, so moving an Add call moves that section in the
            // output.
            var eContractData = new List<EContractSectionDTO>();

            // Empty when there is no commitment. Each fee line is then just the plain amount; the
            // English line still ends with the space that comes before the concatenation.
            var commitString = hasCommitment ? GetByLanguage(HAS_COMMIT, HAS_COMMIT_AR, language) :  "";
            
            // Content is set straight from contractId rather than through string interpolation. A
            // null contractId therefore leaves Content null, not empty, unlike the interpolated
            // sections, where null values become empty text.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(CONTRACT_DRAFT_ID, CONTRACT_DRAFT_ID_AR, language),
                Content = contractId
            });

            // Joins City, Province, Street and PostCode with "\n" in that order. Example: City
            // "CityA", Province "ProvB", Street "12 Main Rd", PostCode "11564" gives
            // "CityA\nProvB\n12 Main Rd\n11564". A null member becomes an empty line. A null
            // address gives "NA", which is the same in both languages because it does not go
            // through GetByLanguage.
            var addressStr = address == null ? "NA" : $"{address.City}\n{address.Province}\n{address.Street}\n{address.PostCode}";

            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(ADDRESS, ADDRESS_AR, language),
                Content = addressStr
            });
            // English lines are written "label: value". Each Arabic line puts the value first,
            // followed by " :" and the label, which mirrors the English order. With a null plan,
            // the bundle name is empty but the label stays. The mobile number is the
            // selectedMsisdn argument, not a value read from the client.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(OFFER_DETAILS, OFFER_DETAILS_AR, language),
                Content = GetByLanguage($"Bundle name: {plan?.DisplayNameEN}\n" +
                                       $"Mobile number: {selectedMsisdn}\nService type: Bundle and SIM charge",
                                       $"{plan?.DisplayNameAR} :إسم الباقة\n" +
                                       $"{selectedMsisdn} :رقم الموبايل\nنوع الخدمة: باقة جديدة", language)
            });
            // GetBenefits reads plan without ?., so this is the call where a null plan fails, even
            // though the sections around it accept one.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(BENEFITS, BENEFITS_AR, language),
                Content = GetBenefits(plan, language)
            });
            // Both amounts are rounded to two decimal places with Math.Round, and a missing source
            // falls back to 0 through ??. For example, plan.Price 99.999 with numberCategory.Price
            // 25 and hasCommitment true gives "Bundle + SIM: SAR 100" and "Number fees: SAR 25
            // (Free with Commitment)". A null numberCategory shows "SAR 0". The Arabic lines put
            // MIXED_FIXER just before each number.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(SERVICE_FEES, SERVICE_FEES_AR, language),
                Content = GetByLanguage($"Bundle + SIM: SAR {Math.Round(plan?.Price ?? 0,2)}\n" +
                $"Number fees: SAR {Math.Round(numberCategory?.Price ?? 0, 2)} "+commitString,
                $"ريال {MIXED_FIXER}{Math.Round(plan?.Price ?? 0, 2)}:الباقة + الشريحة\n" +
                $" ريال {commitString}{MIXED_FIXER}{Math.Round(numberCategory?.Price ?? 0, 2)}:رسوم الرقم",
                language)
            });
            // The offer terms section goes between fees and customer information. GetOfferTerms
            // chooses the text from planDb's flags, not from the GenericPlanModel, and it throws
            // if planDb is null.
            eContractData.Add(GetOfferTerms(planDb, language));
            // Shows the client's contact phone and email. These may differ from the subscribed
            // number shown in the offer details. A null client keeps both labels with empty
            // values.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(CUSTOMER_INFORMATION, CUSTOMER_INFORMATION_AR, language),
                Content = GetByLanguage($"Mobile number: {client?.PhoneNumber}\n" +
                $"Email ID: {client?.Email}",
                $"{client?.PhoneNumber} :رقم الهاتف\n" +
                $"{client?.Email} :البريد الإلكتروني",
                language)
            });
            // Fixed text that does not depend on any argument. BuildEContract writes the same
            // section, so a change to the wording must be made in both places.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(EMPLOYEE_DATA, EMPLOYEE_DATA_AR, language),
                Content = GetByLanguage($"Digital/ Online sale\n", "البيع الرقمي عبر الإنترنت", language)
            });

            // The two clauses here are verbatim string literals. Doubled quotes ("") produce
            // single quote characters in the Arabic text. Line breaks inside the literal become
            // part of Content, following the source file's line endings, so reformatting the
            // source changes the output. The same text appears again in BuildEContract and at the
            // start of the READ_MORE section, so each copy must be edited on its own.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(SERVICE_TERMS, SERVICE_TERMS_AR, language),
                Content = GetByLanguage(
@"1. The term “OTG” means “Orbitline Telecom Group”, a limited liability company registered in KSA under number 0000000000, whose registered office is at 100 Sample St, Example Dist, Sample City 00000. For the purpose of this Terms and Conditions, the term Orbitline Cellular is also used herein as a brand name describing services provided by the licensees Orbitline Telecom Group. 

2. OTG provides the subscriber with the requested service[s]. The subscriber benefits from the service[s] OTG provides in return for fees and prices stated in OTG’s services price list which the subscriber had read and agreed to pay, and OTG reserves the right to make any changes on its services price list according to OTG and CITC regulations.",
@"1. ""مجموعة أوربتلاين تيليكوم"" هي شركة ذات مسؤولية محدودة مسجلة في المملكة العربية السعودية، سجل تجاري رقم 0000000000، ويقع مقر عملها الرسمي في 100 شارع النموذج، حي المثال، مدينة النموذج00000. ولأغراض هذه الشروط، يستخدم مصطلح ""أوربتلاين سيلولار"" أيضا كعلامة تجارية لوصف الخدمات التي تقدمها ""مجموعة أوربتلاين تيليكوم"".

2.تقوم ""مجموعة أوربتلاين تيليكوم"" بتزويد المشترك بالخدمة أو الخدمات المطلوبة، ويستفيد المشترك من الخدمة التي تقدمها "" مجموعة أوربتلاين تيليكوم"" مقابل الرسوم والأجور المحددة في تسعيرة خدمات "" مجموعة أوربتلاين تيليكوم"" والتي اطلع المشترك عليها ووافق على تسديدها، ويجوز لها خفض أو زيادة هذه الأسعار حسب أنظمتها وأنظمة هيئة الاتصالات.", language)
            });
            // Full numbered terms, written as verbatim literals like the section above. The Arabic
            // literal opens with a line break, so its content starts with a newline and the
            // English content does not. This copy ends at clause 26. The copy in BuildEContract
            // ends at clause 25, so the two documents do not carry the same terms text.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(READ_MORE, READ_MORE_AR, language),
                Content = GetByLanguage(
@"1. The term “OTG” means “Orbitline Telecom Group”, a limited liability company registered in KSA under number 0000000000, whose registered office is at 100 Sample St, Example Dist, Sample City 00000. For the purpose of this Terms and Conditions, the term Orbitline Cellular is also used herein as a brand name describing services provided by the licensees Orbitline Telecom Group. 

2. OTG provides the subscriber with the requested service[s]. The subscriber benefits from the service[s] OTG provides in return for fees and prices stated in OTG’s services price list which the subscriber had read and agreed to pay, and OTG reserves the right to make any changes on its services price list according to OTG and CITC regulations. 

3. The subscriber shall abide by all rules and regulations governing the service[s] provided to him. The subscriber shall settle all dues for this service[s] within dates specified in the bill. 

4. The subscriber shall not misuse the service[s] in any way that inflicts harm upon OTG, its subscriber[s] or any licensed company, or violates decency rules of conduct. If the subscriber does not abide by this condition, OTG reserves the right to take necessary measures, including but not limited to ceasing the service[s] as it deems necessary without financial liabilities to the subscriber, or deny the service to any subscriber proved to have abused the service[s]. 

5. OTG shall charge the subscriber’s account for the amounts due for the service[s] provided to him. The subscriber shall be completely responsible to settle all liabilities 
resulting from the services provided to him. 

6. The minimum contract’s period is one month or more depend on the package that the subscriber had selected and had read its terms and conditions and agreed to them before signing the contract. The subscriber is committed to pay what is resulting as a consequence of terminating the contract prior to its full due. 

7. When a subscriber requires service termination before operating the service provider, the subscriber will have to pay all ensuing costs to the service provider. 

8. The company has the full right to suspend or terminate the subscriber’s service due to any of the following: A) The subscriber did not pay the financial deposit in case a deposit is required by the service provider. B) In case of service misuse according to laws, convention and traditions in the Kingdom C) The subscriber did not abide by rules and conditions as set by CITC or the service contract. D) The subscriber did not pay the due of the service provider according to any rules in the CITC regulations. E) The subscriber did not respond to official requests to update his information when being requested or in the event of the customer’s submittal of any false or misleading information to the company. F) In the event of death of subscriber or his departure by final exit visa or exit re-entry visa but he did not return. G) In the event the request for suspend or termination came from CITC or a security agency. 

9. OTG will not provide the details of the bills after 12 months from its issuance, unless there is a dispute in place against that bill. 

10. The company shall have no liability as a result of any failure resulting from network amendments to improve it, or due to any defects resulting from other circumstances. 

11. The company shall hold no responsibility for the mistakes committed by other service providers who provide the infrastructure or radio network or happen to indirectly use any of the company’s service or those who communicate as a third party and are indirectly served by the company. Therefore, the company shall not be responsible for any resulting breakdown. 

12. The Company may procure or collect from the applicant/subscriber or any other sources including SIMAH such information as it requires for the provision or continuation of the service and satisfying itself to the applicant/subscriber financial capability. In pursuance of these conditions, the applicant/subscriber as the case may be, hereby authorizes the foresaid sources to disclose to the company such information and save for the name of the applicant/subscriber, address and publicized phone numbers, the company undertakes to keep such information in confidence and not to disclose them to any third party without the prior written approval of the applicant/subscriber unless such disclosure is required or permitted by law or by CITC or for the purpose of litigation for recovering the debts of the Company. 

13. Liability and Exclusions: - Except as otherwise expressly set out in this Terms and Conditions, all conditions or warranties which may be implied or incorporated into this Agreement by law or otherwise are hereby excluded to the extent permitted by law. - Except in the case of death or personal injury to which no limitation shall apply, and without prejudice to Clause 7, the maximum aggregate liability of OTG for any loss sustained by the customer (whether as a result of negligence or otherwise) in connection with anything done or omitted to be done under this Agreement shall be limited, in respect of any single incident or series of related incidents in any twelve-month period, to the total of the Charges received by OTG from the Customer in relation to the Service in the twelve-month’ period preceding the occurrence of the event giving rise to such liability (or to the aggregate charges if such period is less than twelve months). - OTG shall not be liable in any circumstances to the Customer for any loss of revenue, profit, anticipated savings, or indirect or consequential loss or damage, or for loss or corruption or destruction of data. - The terms of this clause shall remain into effect after the termination or expiration of this contract. 

14. Intellectual Property rights: - Nothing in this Terms and Conditions shall be construed as conferring any license to intellectual property or as an assignment of the intellectual property rights of one party to the other party. - The customer shall indemnify and save OTG harmless from any loss, damage, liability or expense incurred by OTG arising out of any infringement of the intellectual property rights of third parties related to the Customer’s use of the OTG network and/or of the service provided by OTG pursuant to this Terms and Conditions. 

15. Dispute Resolution: - Where any dispute arises under this Terms and Conditions, the parties shall immediately enter into bona fide discussion in order to resolve such dispute amicably. - If such dispute cannot be resolved or settled informally within five (5) days following the issue of the notice by the First Party, upon the initiative of either party such dispute shall be submitted to the Communications and Information Technology Commission (CITC) for resolution. 

16. OTG has the right to destroy the original documents after twelve [12] months of terminating the service unless there is a dispute in place related to this service, according to its regulations and technology applied in OTG including electronically archived records and documents. Archived documents shall be considered valid and authentic evidence in case of legal proceedings as long as it carries the company logo and stamp before the concerned authorities. 

17. The subscriber agrees to receive commercial or promotional or other type of short message service SMS and multimedia service messages MMS from the service provider. 

18. The subscriber is obliged to notify OTG of any subsequent change with respect to his address or phone number. Any communication served at the address mentioned in the contract prior to the receipt of a notification by OTG regarding the change of address or phone number shall fulfill its purpose. 

19. The customer agrees to the service terms and conditions. 

20. In case of any differences between Arabic and English versions of this contract, please refer to Arabic. 

21. Minute Calling Directory 905: Costs 2.00 SAR. 

22. The age of the user or his representative must be Fifteen Hijri years old, and it is not acceptable to establish the service in the name of a person below the mentioned age. 

23. Orbitline Telecom Group (Orbitline Cellular) is a virtual mobile communications network service provider, based on the infrastructure of Mobile Telecommunication Company Saudi Arabia (Zain). 

24. Customers Complaints-Handling Policy 
• Customer is entitled to present his complaints to the service provider, provided that the complaint is submitted within 60 days of the incident, or the disputed bill, unless it was proved that the user was not aware of the bill or the incident at the time of its occurrence. 
• The customer will be informed of the action taken regarding his complaint within 5 days from submitting the complaint. 
• Customer will be given a reference number for his complaint, and the expected duration of time for the procession for their complaint, via a text, electronic, or written message, according to the approved addresses of the parties. 
• Customer will receive a written response to his complaint via a text, electronic, or written message. 
• The customer has the right to escalate his complaint to CITC if he has not accepted the provided solution. 
• The Customer may present and follow up his objections via all open Orbitline Cellular communication channels: 
1. Orbitline Cellular App (IOS - Android). 
2. Orbitline Cellular Social Media Accounts. 
3. Orbitline Cellular Customer Care Call Center, call 900. 

25. The customer is obliged not to send multiple or combined SMS messages (bulk SMS) from mobile phone numbers or personal numbers. In violation of this clause, the company is entitled to apply the regular procedures against the customer as required by the terms and conditions of this contract and in conformity with the regulations of the CST Authority.

26. When you subscribe to the digital offers, all services will be provided exclusively through digital channels.
",
@"
1. ""مجموعة أوربتلاين تيليكوم"" هي شركة ذات مسؤولية محدودة مسجلة في المملكة العربية السعودية، سجل تجاري رقم 0000000000، ويقع مقر عملها الرسمي في 100 شارع النموذج، حي المثال، مدينة النموذج00000. ولأغراض هذه الشروط، يستخدم مصطلح ""أوربتلاين سيلولار"" أيضا كعلامة تجارية لوصف الخدمات التي تقدمها ""مجموعة أوربتلاين تيليكوم"".

2.تقوم ""مجموعة أوربتلاين تيليكوم"" بتزويد المشترك بالخدمة أو الخدمات المطلوبة، ويستفيد المشترك من الخدمة التي تقدمها "" مجموعة أوربتلاين تيليكوم"" مقابل الرسوم والأجور المحددة في تسعيرة خدمات "" مجموعة أوربتلاين تيليكوم"" والتي اطلع المشترك عليها ووافق على تسديدها، ويجوز لها خفض أو زيادة هذه الأسعار حسب أنظمتها وأنظمة هيئة الاتصالات.

3.يلتزم المشترك بكافة اللوائح والقواعد المنظمة للخدمات المقدمة له.كما يلتزم بتسديد المستحقات التي تترتب على الخدمات المقدمة له أولاً بأول.

4.على المشترك الالتزام بعدم إساءة استخدام الخدمة على النحو الذي يضر بـ “مجموعة أوربتلاين تيليكوم"" أو أحد مشتركيها أو أي شركة مرخص لها، أو الإخلال بالأمن أو بالآداب العامة. وفي حالة عدم الالتزام بذلك يحق لـ “مجموعة أوربتلاين تيليكوم"" اتخاذ الإجراء المناسب والذي يشتمل على سبيل المثال وليس الحصر إنهاء الخدمة متى رأت "" مجموعة أوربتلاين تيليكوم"" ذلك، بدون أن يترتب عليها أي التزامات مالية تجاه المشتركين بالخدمة أو فصل الخدمة نهائيا عن أي مشترك يثبت أنه أساء استخدام الخدمة.

5.تقيد "" مجموعة أوربتلاين تيليكوم"" على حساب المشترك أي مبالغ يتم رصدها على الخدمة، ويكون المشترك مسؤولاً مسؤولية كاملة عن كافة الالتزامات التي تنشأ عن استخدام هذه الخدمة.

6.الحد الأدنى لمدة عقد الاشتراك هي شهر واحد أو أكثر حسب الباقة التي اشترك بها المستخدم والتي اطلع المشترك على شروطها وأحكامها ووافق على الالتزام بها قبل توقيع العقد، مع التزامه بما يترتب على إلغاء العقد من قبله قبل انتهاء الحد الأدنى للعقد.

7.عند طلب المشترك إنهاء الخدمة قبل تأسيسها وتشغيلها له من قبل مقدم الخدمة، فإنه يكون ملزماً أما مقدم الخدمة بدفع التكاليف المترتبة على ذلك.

8.يحق لمقدم الخدمة تعليق الخدمة أو إنهاؤها عن المشترك لأي سبب من الأسباب التالية: -عدم تقديم التأمين المالي الذي يطلبه مقدم الخدمة في الحالات التي يتم طلب التأمين فيها. – في حال إساءة استخدام الخدمة وفقاً للقوانين والأعراف والتقاليد المعمول بها في المملكة. – مخالفة المشترك لأي من الأحكام أو الشروط الواردة في أنظمة هيئة الاتصالات أو عقد الخدمة. – عدم سداد المشترك لمستحقات مقدم الخدمة طبقاً لأي من المواد الواردة في أنظمة هيئة الاتصالات. – عدم تجاوب المشترك بتحديث بياناته عند مطالبته بذلك، أو ثبوت تقديمه بيانات أو معلومات مغلوطة أو مزورة لمقدم الخدمة. – عند وفاة المشترك، أو مغادرته أراضي المملكة بتأشيرة خروج نهائي أو تأشيرة خروج وعودة مع عدم عودته خلال مدة التأشيرة. – إذا ورد طلب التعليق أو الإلغاء من الهيئة أو أي جهة أمنية.

9.لا تقدم "" مجموعة أوربتلاين تيليكوم"" تفاصيل للفواتير بعد مضي 12 شهراً على صدورها، مالم يوجد خلاف قائم على تلك الفاتورة.

10.لا تتحمل الشركة أي مسؤولية نتيجة للأعطال الناجمة عن أي تعديلات في الشبكة من أجل تحسين الخدمة أو أعطال ناتجة عن ظروف أخرى.

11.لا تعد الشركة مسؤولة عن أخطاء مقدمي الخدمة الآخرين الذين يقدمون البنى التحتية الأساسية أو الراديوية أو يكونون مترابطين بها أو الأعطال التي تحدث بسبب ذلك، مالم تكن هي المسؤولة عنها.

12.يجوز للشركة أن تجمع أو تحصل من طالب الخدمة / المشترك أو من أي مصادر أخرى بما في ذلك ""الشركة السعودية للمعلومات الائتمانية""(سمة) على المعلومات التي تحتاجها لتقديم الخدمة أو استمرارها وذلك للتأكد من قدرة المشترك على السداد.ويأذن طالب الخدمة / المشترك بموجب توقيعه على هذا العقد للمصادر المذكورة بإفشاء تلك المعلومات للشركة.وباستثناء اسم طالب الخدمة وعنوانه وأرقام هواتفه المعلنة، تلتزم الشركة بالمحافظة على تلك المعلومات وعدم إفشائها للغير دون موافقة طالب الخدمة / المشترك الكتابية المسبقة، مالم يكن هذا الإفشاء مطلوبا أو مسموحا به بموجب القانون أومن قبل الهيئة أو مطلوبا لأغراض التقاضي لاستعادة ديون الشركة.

13.المسؤوليات والاستثناءات: -مالم تنص هذه الشروط على خلاف ذلك صراحة، ُتستثنى بالقدر الذي يسمح به النظام كافة الشروط والتعهدات التي قد ترد بهذه الاتفاقية بموجب النظام أو غير ذلك. – باستثناء حالة الوفاة أو الأذى البدني التي لا تخضع لأي حدود للمسؤولية، ودون المساس بالبند 4 ،يقتصر الحد الأقصى لكامل مسؤولية ""مجموعة أوربتلاين تيليكوم"" عن أي خسارة يتعرض لها العميل نتيجة أيتصرف أو تقصير بموجب هذه الاتفاقية(سواء كانت تلك الخسارة ناشئة عن إهمال أو خلافه) في أي حالة مفردة أو سلسلة من الحالات المتسلسلة خلال مدة اثني عشر شهراً، على مجموع الرسوم التي حصلت عليها ""مجموعة أوربتلاين تيليكوم"" من العميل لقاء تقديم الخدمة خلال مدة اثنيْ عشر شهراً السابقة لوقوع الحالة المتسببة في تلك المسؤولية(أو إجمالي الرسوم التي حصلت عليها، إذا كانت تلك المدة تقل عن اثنيْ عشر شهراً). – لا تكون ""مجموعة أوربتلاين تيليكوم"" مسؤولة تجاه العميل، تحت أي ظرف من الظروف، عن أي خسارة في الإيرادات أو الأرباح أو المدخرات المتوقعة ولا عن الخسائر أو الأضرار غير المباشرة أو التقصيرية ولا عن أي فقدان للبيانات أو عطبها أو تلفها. – تظل أحكام هذا البند سارية بعد انتهاء هذه الاتفاقية أو إنهائها.

14.حقوق الملكية الفكرية: -لا يوجد في هذه الشروط ما يفسر على أنه يمنح أيا من الطرفين أي ترخيص باستخدام حقوق الملكية الفكرية العائدة إلى الطرف الآخر، أو على أنه يمثل أي تنازل لأي حقوق ملكية فكرية عائدة إلى أحد الطرفين إلى الطرف الآخر. – يعوِض العميل ويحمي ""مجموعة أوربتلاين تيليكوم"" ضد أي خسارة، أو ضرر، أو مسؤولية، أو مصاريف تتكبدها "" مجموعة أوربتلاين تيليكوم"" نتيجة أي اعتداء على حقوق الملكية الفكرية العائدة إلى الغير، بسبب استخدام العميل لشبكة ""مجموعة أوربتلاين تيليكوم"" أو الخدمة المقدمة من ""مجموعة أوربتلاين تيليكوم"" بموجب هذه الشروط.

15.حل النزاعات: -في حالة نشوب أي نزاع يتعلق بهذه الشروط، يدخل الطرفان فورا وبحسن نية في مفاوضات بغية التوصل إلى حل ودي له. – إذا تعذر حل النزاع وتسويته بالطرق غير الرسمية خلال خمسة(5) أيام من إصدار أحد الطرفين إشعار به إلى الطرف الآخر، يحال النزاع بمبادرة من أي من الطرفين إلى هيئة الاتصالات وتقنية المعلومات للفصل به.

16.لـ""مجموعة أوربتلاين تيليكوم"" الحق في إتلاف أو عدم إبراز أصول المستندات بعد مضي(12) اثني عشر شهراً من تاريخ إلغاء الخدمة، مالم يوجد خلاف قائم على هذه الخدمة، وفقا لما لديها من أنظمة وإجراءات تقنية في هذا الشأن بما فيها حفظ المستندات عن طريق الأرشفة الإلكترونية.وما تقدمه ""مجموعة أوربتلاين تيليكوم"" في هذا الشأن يعد مستندا له حجية الإثبات لدى الجهات المختصة بما فيها القضاء طالما أنها تحمل شعار وختم ""مجموعة أوربتلاين تيليكوم"".

17.يوافق المشترك على تلقي رسائل نصية قصيرة ورسائل متعددة الوسائط تسويقية أو غيرها من مقدم الخدمة.

18.يلتزم المشترك بإشعار ""مجموعة أوربتلاين تيليكوم"" بأي تغيير يطرأ على عنوانه أو أرقام الاتصال الخاصة به، ويعتبر العنوان وأرقام الاتصال المدونة في نموذج طلب الخدمة صحيحة ومعتمدة للتواصل مع المشترك مالم يقم المشترك بتغييرها.

19.يوافق العميل على فهمه لشروط تقديم الخدمة.

20.في حال وجود أي اختلاف بين النص العربي لشروط وأحكام هذا العقد والنص الإنجليزي فإن النص العربي هو المعتمد.


21.استعلامات الدليل 905 تكلفتها 2 ريال للدقيقة

22.يجب أن ُيتم عمر المستخدم أو من يمثله نظاماً خمسة عشر عاماً هجرياً ولا يقبل تأسيس الخدمة باسم شخص أقل من هذا العمر، حتى لو كان ممثله النظامي متجاوزاً لهذا العمر.

23.مجموعة أوربتلاين تيليكوم(أوربتلاين سيلولار) هو مقدم خدمة شبكة اتصالات متنقلة افتراضية، يعتمد على البنية التحتية لشركة الاتصالات المتنقلة السعودية(زين).

24.سياسة التعامل مع شكاوى العملاء:
•  يحق للعميل تقديم شكواه إلى مقدم الخدمة على ألا تتجاوز مدة تقديم الشكوى 60 ستون يوماً من تاريخ الواقعة محل الشكوى أومن صدور الفاتورة محل الاعتراض مالم يتبين عدم علم المستخدم بالفاتورة أو تاريخ الواقعة في حينه، وفي حال تجاوز تلك المدة فإن حقه يسقط بالتقادم.
• مع عدم الاخلال بنظام هيئة الاتصالات وتقنية المعلومات سيتم إفادة العميل بالإجراء المتخذ حيال شكواه خلال مدة لا تتجاوز 5 خمسة أيام عمل من تاريخ تقديم الشكوى.
• سيتم تزويد العميل برقم مرجعي لشكواه والمدة المتوقعة لمعالجتها عبر رسالة نصية او الكترونية او ورقية حسب العناوين المعتمدة للأطراف.
• سيتم تزويد العميل برد كتابي على شكواه عبر رسالة نصية أو الكترونية أو ورقية.
• يحق للعميل تقديم شكواه لدى هيئة الاتصالات وتقنية المعلومات في حال عدم قبوله بمعالجة الشكوى.
• يمكن للعميل تقديم اعتراضه ومتابعته عبر كافة قنوات مقدم الخدمة وهي:
1. .تطبيق أوربتلاين سيلولار(IOS – Android).
2. .حسابات التواصل الاجتماعي لشركة أوربتلاين سيلولار.
3. .الاتصال على خدمة عملاء أوربتلاين سيلولار(900(.

25. يلتزم العميل بعدم ارسال رسائل قصيرة متعددة أو مجمعة (Bulk SMS) من ارقام هاتف متنقل او ارقام شخصية وبمخالفة هذا البند يحق للشركة تطبيق الاجراءات النظامية بحق العميل حسب ما تقتضيه أحكام وشروط هذا العقد وبما يتوافق مع تنظيمات هيئة الاتصالات والفضاء والتقنية من تعليق للرقم أو إلغاءه في حال ثبوت مخالفة العميل.

26. عند الاشتراك بالعروض الرقمية ستقدم جميع الخدمات حصرا عبر المنافذ الإلكترونية.
", language)
            });
            // Returns the ten sections in this order: draft ID, address, offer details, benefits,
            // fees, offer terms, customer information, employee data, service terms, read more.
            return eContractData;
        }

        /// <summary>
        /// Joins a plan's allowance descriptions into one text. Each allowance is a pair of fields,
        /// EN and AR, on the GenericPlanModel. An item is kept only when the field for the
        /// requested language is not blank, and items are added in a fixed order: data, social
        /// data, coins, SMS, international voice, on-net voice, off-net voice. plan is read without
        /// null checks, so callers must pass a non-null plan.
        /// </summary>
        private static string GetBenefits(GenericPlanModel plan, ServiceLanguage language)
        {
            // AppendLine ends each item with Environment.NewLine. That is "\r\n" on Windows, while
            // the other section texts in this class use "\n" alone, so line endings inside one
            // document can differ by platform.
            var str = new StringBuilder();
            // The language decides which field of each pair is checked for blankness. Arabic and
            // any value other than English take the else branch.
            if (language == ServiceLanguage.English)
            {
                // IsNullOrWhiteSpace treats null, empty and whitespace-only values all as missing,
                // so an allowance set to a single space is left out rather than printed as a blank
                // line.
                if (!string.IsNullOrWhiteSpace(plan.DataAllEN))
                {
                    str.Append(
                        GetByLanguage(plan.DataAllEN, plan.DataAllAR, language));
                }
                // From here on, each item is added only when its English text is non-blank, and a
                // line terminator follows it. For example, a plan whose only non-blank English
                // field is SMSAmountEN = "200 SMS" produces "200 SMS" followed by
                // Environment.NewLine.
                if (!string.IsNullOrWhiteSpace(plan.DataSocialEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.DataSocialEN, plan.DataSocialAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.GigaCoinsEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.GigaCoinsEN, plan.GigaCoinsAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.SMSAmountEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.SMSAmountEN, plan.SMSAmountAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceInternationalEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceInternationalEN, plan.VoiceInternationalAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceOnNetEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceOnNetEN, plan.VoiceOnNetAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceOffNetEN))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceOffNetEN, plan.VoiceOffNetAR, language));
                }
            }
            else
            {
                // Mirrors the English branch but tests the AR fields, and for Arabic GetByLanguage
                // returns those same AR fields. A plan with DataAllEN filled in but DataAllAR
                // blank shows the data allowance in English documents and leaves it out of Arabic
                // ones.
                if (!string.IsNullOrWhiteSpace(plan.DataAllAR))
                {
                    str.Append(
                        GetByLanguage(plan.DataAllEN, plan.DataAllAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.DataSocialAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.DataSocialEN, plan.DataSocialAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.GigaCoinsAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.GigaCoinsEN, plan.GigaCoinsAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.SMSAmountAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.SMSAmountEN, plan.SMSAmountAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceInternationalAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceInternationalEN, plan.VoiceInternationalAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceOnNetAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceOnNetEN, plan.VoiceOnNetAR, language));
                }
                if (!string.IsNullOrWhiteSpace(plan.VoiceOffNetAR))
                {
                    str.AppendLine(
                        GetByLanguage(plan.VoiceOffNetEN, plan.VoiceOffNetAR, language));
                }
            }
           
            // Returns an empty string when no field passed its blankness test. The section is
            // still added to the contract, with an empty body.
            return str.ToString();
        }

        /// <summary>
        /// Builds the final contract with twelve sections, drawing on a stored EContract record.
        /// Prices come from contract.SelectedPlanPrice and contract.SelectedCategoryPrice, not from
        /// genericPlan.Price or numberCategory.Price as in the draft. nationality, plan and
        /// genericPlan are each read directly at least once, so all three must be non-null. Every
        /// other argument can be null and then gives empty values inside the text.
        /// </summary>
        public static List<EContractSectionDTO> BuildEContract(GenericPlanModel genericPlan,
            PrimaryPlan plan, NumberCategoryMapping numberCategory,
            Client client, ClientAddress address, EContract contract, Nationality nationality,
            CommitmentGridView commitment, ExtraSimOtoOrder extraSim, bool hasCommitment = false, 
            ServiceLanguage language = ServiceLanguage.English)
        {
            // A new list on each call. Sections are added in the order they appear in the
            // document, as in the draft builder.
            var eContractData = new List<EContractSectionDTO>();
            // The same commitment note as in the draft. When the flag is true it goes into both
            // the English and Arabic number-fee lines.
            var commitString = hasCommitment ? GetByLanguage(HAS_COMMIT, HAS_COMMIT_AR, language) : "";
            // When SematiNationalityId equals 113, the identity type uses the first label pair;
            // any other id uses the second pair. The property is read without ?., so a null
            // nationality throws here, before any section is built.
            var identityType = nationality.SematiNationalityId == 113 ? 
                GetByLanguage("Saudi Arabia", "سعودى", language) : GetByLanguage("Iqama", "اقامة", language);
            
            
            // English uses FirstName and LastName; Arabic uses FirstNameAR and LastNameAR, joined
            // by one space. A null client, or a client with both names null, gives a single space
            // rather than an empty string. One missing part leaves a leading or trailing space.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(CUSTOMER_NAME, CUSTOMER_NAME_AR, language),
                Content = GetByLanguage($"{client?.FirstName} {client?.LastName}", $"{client?.FirstNameAR} {client?.LastNameAR}", language)
            });
            
            // ContractId is assigned directly, so a null contract or a null ContractId leaves
            // Content null, not empty. The next sections' interpolated text would show empty
            // values in the same case.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(CONTRACT_ID, CONTRACT_ID_AR, language),
                Content = contract?.ContractId
            });
            // Same formatting as the draft: four address parts joined with "\n", or "NA" when no
            // address is given. An address member that is null becomes an empty line.
            var addressStr = address == null ? "NA" : $"{address.City}\n{address.Province}\n{address.Street}\n{address.PostCode}";
            
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(ADDRESS, ADDRESS_AR, language),
                Content = addressStr
            });
            // Adds a plan type line to what the draft shows. PaymentType is interpolated through
            // the enum's ToString, so it shows the member name, such as Postpaid, in both the
            // English and the Arabic text. A null plan leaves the value empty. The MSISDN comes
            // from the contract record, not from a separate argument.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(OFFER_DETAILS, OFFER_DETAILS_AR, language),
                Content = GetByLanguage($"Bundle name: {genericPlan?.DisplayNameEN}\n" +
                    $"Plan type: {plan?.PaymentType}\n" +
                    $"Mobile number: {contract?.SelectedMsisdn}\n" +
                    $"Service type: Bundle and SIM charge"
                    ,
                    $"{genericPlan?.DisplayNameAR} :إسم الباقة\n" +
                    $"{plan?.PaymentType} :نوع الباقة\n" +
                     $"{contract?.SelectedMsisdn} :رقم الموبايل\nنوع الخدمة:  باقة جديدة", language)
            });
            // Benefits come from genericPlan, while offer terms further down come from plan. These
            // are two separate arguments and must describe the same offer.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(BENEFITS, BENEFITS_AR, language),
                Content = GetBenefits(genericPlan, language)
            });
            
            // In English, Math.Round(...)+commitString is string concatenation inside the hole,
            // with no space in between. With SelectedCategoryPrice 25 and a commitment, the line
            // reads "Number fees: SAR 25(Free with Commitment)", while the draft writes "SAR 25
            // (Free with Commitment)". The number tier uses numberCategory.DisplayNameEN or
            // DisplayNameAR. The commitment period is shown as is and is left empty when
            // commitment is null.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(SERVICE_FEES, SERVICE_FEES_AR, language),
                Content = GetByLanguage($"Bundle + SIM: SAR {Math.Round(contract?.SelectedPlanPrice ?? 0 ,2)}\n" +
                $"Number fees: SAR {Math.Round(contract?.SelectedCategoryPrice ?? 0, 2)+commitString}\n" +
                $"MSISDN: {contract?.SelectedMsisdn}\n" +
                $"Number Teir: {numberCategory?.DisplayNameEN}\n" +
                $"Commitment duration: {commitment?.CommitmentPeriod}",
                $"ريال {MIXED_FIXER}{Math.Round(contract?.SelectedPlanPrice ?? 0, 2)}:الباقة + الشريحة\n" +
                $" ريال {commitString}{MIXED_FIXER}{Math.Round(contract?.SelectedCategoryPrice ?? 0, 2)}:رسوم الرقم\n" +
                $"{contract?.SelectedMsisdn} :رقم MSISDN\n" +
                $"{numberCategory?.DisplayNameAR} :فئة الرقم\n" +
                $"{commitment?.CommitmentPeriod} :مدة الالتزام",
                language)
            });
            // Chooses data, postpaid or other terms from plan, which must be non-null. This is the
            // same helper the draft uses, so the two documents always share the offer terms text
            // for a given plan.
            eContractData.Add(GetOfferTerms(plan, language));
            // Adds identity type, identity number and nationality to the draft's contact lines.
            // The identity number is client.NationalityId. The nationality name uses ?., but
            // nationality has already been read without a null check when identityType was
            // computed. Every English line except the last ends in a comma before its line break.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(CUSTOMER_INFORMATION, CUSTOMER_INFORMATION_AR, language),
                Content = GetByLanguage($"Mobile number: {client?.PhoneNumber}\n" +
                $"Email ID: {client?.Email},\n" +
                $"Identity type: {identityType},\n" +
                $"Identity number: {client?.NationalityId},\n" +
                $"Nationality: {nationality?.NameEN}",
                $"{client?.PhoneNumber} :رقم الهاتف\n" +
                $"{client?.Email} :البريد الإلكتروني,\n" +
                $"{identityType} :نوع الهوية,\n" +
                $"{client?.NationalityId} :رقم الهوية,\n" +
                $"{nationality?.NameAR} :الجنسية",
                language)
            });
            // Fixed text that does not depend on any argument, identical to the draft's employee
            // section.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(EMPLOYEE_DATA, EMPLOYEE_DATA_AR, language),
                Content = GetByLanguage($"Digital/ Online sale\n", "البيع الرقمي عبر الإنترنت", language)
            });

            // The same two-clause excerpt as in the draft builder. Changing the verbatim literal
            // here does not change the draft, and the reverse is also true.
            eContractData.Add(new EContractSectionDTO
            {
                Name = GetByLanguage(SERVICE_TERMS, SERVICE_TERMS_AR, language),
                Content = GetByLanguage(
@"1. The term “OTG” means “Orbitline Telecom Group”, a limited liability company registered in KSA under number 0000000000, whose registered office is at 100 Sample St, Example Dist, Sample City 00000. For the purpose of this Terms and Conditions, the term Orbitline Cellular is also used herein as a brand name describing services provided by the licensees Orbitline Telecom Group. 

2. OTG provides the subscriber with the requested service[s]. The subscriber benefits from the service[s] OTG provides in return for fees and prices stated in OTG’s services price list which the subscriber had read and agreed to pay, and OTG reserves the right to make any changes on its services price list according to OTG and CITC regulations.",
@"1. ""مجموعة أوربتلاين تيليكوم"" هي شركة ذات مسؤولية محدودة مسجلة في المملكة العربية السعودية، سجل تجاري رقم 0000000000، ويقع مقر عملها الرسمي في 100 شارع النموذج، حي المثال، مدينة النموذج00000. ولأغراض هذه الشروط، يستخدم مصطلح ""أوربتلاين سيلولار"" أيضا كعلامة تجارية لوصف الخدمات التي تقدمها ""مجموعة أوربتلاين تيليكوم"".

2.تقوم ""مجموعة أوربتلاين تيليكوم"" بتزويد المشترك بالخدمة أو الخدمات المطلوبة، ويستفيد المشترك من الخدمة التي تقدمها "" مجموعة أوربتلاين تيليكوم"" مقابل الرسوم والأجور المحددة في تسعيرة خدمات "" مجموعة أوربتلاين تيليكوم"" والتي اطلع المشترك عليها ووافق على تسديدها، ويجوز لها خفض أو زيادة هذه الأسعار حسب أنظمتها وأنظمة هيئة الاتصالات.", language)
            });
                // The full terms for the final contract. This copy ends at clause 25, so it lacks
                // the draft's clause 26. The Arabic literal again begins with a line break.
                eContractData.Add(new EContractSectionDTO
                {
                    Name = GetByLanguage(READ_MORE, READ_MORE_AR, language),
                    Content = GetByLanguage(
@"1. The term “OTG” means “Orbitline Telecom Group”, a limited liability company registered in KSA under number 0000000000, whose registered office is at 100 Sample St, Example Dist, Sample City 00000. For the purpose of this Terms and Conditions, the term Orbitline Cellular is also used herein as a brand name describing services provided by the licensees Orbitline Telecom Group. 

2. OTG provides the subscriber with the requested service[s]. The subscriber benefits from the service[s] OTG provides in return for fees and prices stated in OTG’s services price list which the subscriber had read and agreed to pay, and OTG reserves the right to make any changes on its services price list according to OTG and CITC regulations. 

3. The subscriber shall abide by all rules and regulations governing the service[s] provided to him. The subscriber shall settle all dues for this service[s] within dates specified in the bill. 

4. The subscriber shall not misuse the service[s] in any way that inflicts harm upon OTG, its subscriber[s] or any licensed company, or violates decency rules of conduct. If the subscriber does not abide by this condition, OTG reserves the right to take necessary measures, including but not limited to ceasing the service[s] as it deems necessary without financial liabilities to the subscriber, or deny the service to any subscriber proved to have abused the service[s]. 

5. OTG shall charge the subscriber’s account for the amounts due for the service[s] provided to him. The subscriber shall be completely responsible to settle all liabilities 
resulting from the services provided to him. 

6. The minimum contract’s period is one month or more depend on the package that the subscriber had selected and had read its terms and conditions and agreed to them before signing the contract. The subscriber is committed to pay what is resulting as a consequence of terminating the contract prior to its full due. 

7. When a subscriber requires service termination before operating the service provider, the subscriber will have to pay all ensuing costs to the service provider. 

8. The company has the full right to suspend or terminate the subscriber’s service due to any of the following: A) The subscriber did not pay the financial deposit in case a deposit is required by the service provider. B) In case of service misuse according to laws, convention and traditions in the Kingdom C) The subscriber did not abide by rules and conditions as set by CITC or the service contract. D) The subscriber did not pay the due of the service provider according to any rules in the CITC regulations. E) The subscriber did not respond to official requests to update his information when being requested or in the event of the customer’s submittal of any false or misleading information to the company. F) In the event of death of subscriber or his departure by final exit visa or exit re-entry visa but he did not return. G) In the event the request for suspend or termination came from CITC or a security agency. 

9. OTG will not provide the details of the bills after 12 months from its issuance, unless there is a dispute in place against that bill. 

10. The company shall have no liability as a result of any failure resulting from network amendments to improve it, or due to any defects resulting from other circumstances. 

11. The company shall hold no responsibility for the mistakes committed by other service providers who provide the infrastructure or radio network or happen to indirectly use any of the company’s service or those who communicate as a third party and are indirectly served by the company. Therefore, the company shall not be responsible for any resulting breakdown. 

12. The Company may procure or collect from the applicant/subscriber or any other sources including SIMAH such information as it requires for the provision or continuation of the service and satisfying itself to the applicant/subscriber financial capability. In pursuance of these conditions, the applicant/subscriber as the case may be, hereby authorizes the foresaid sources to disclose to the company such information and save for the name of the applicant/subscriber, address and publicized phone numbers, the company undertakes to keep such information in confidence and not to disclose them to any third party without the prior written approval of the applicant/subscriber unless such disclosure is required or permitted by law or by CITC or for the purpose of litigation for recovering the debts of the Company. 

13. Liability and Exclusions: - Except as otherwise expressly set out in this Terms and Conditions, all conditions or warranties which may be implied or incorporated into this Agreement by law or otherwise are hereby excluded to the extent permitted by law. - Except in the case of death or personal injury to which no limitation shall apply, and without prejudice to Clause 7, the maximum aggregate liability of OTG for any loss sustained by the customer (whether as a result of negligence or otherwise) in connection with anything done or omitted to be done under this Agreement shall be limited, in respect of any single incident or series of related incidents in any twelve-month period, to the total of the Charges received by OTG from the Customer in relation to the Service in the twelve-month’ period preceding the occurrence of the event giving rise to such liability (or to the aggregate charges if such period is less than twelve months). - OTG shall not be liable in any circumstances to the Customer for any loss of revenue, profit, anticipated savings, or indirect or consequential loss or damage, or for loss or corruption or destruction of data. - The terms of this clause shall remain into effect after the termination or expiration of this contract. 

14. Intellectual Property rights: - Nothing in this Terms and Conditions shall be construed as conferring any license to intellectual property or as an assignment of the intellectual property rights of one party to the other party. - The customer shall indemnify and save OTG harmless from any loss, damage, liability or expense incurred by OTG arising out of any infringement of the intellectual property rights of third parties related to the Customer’s use of the OTG network and/or of the service provided by OTG pursuant to this Terms and Conditions. 

15. Dispute Resolution: - Where any dispute arises under this Terms and Conditions, the parties shall immediately enter into bona fide discussion in order to resolve such dispute amicably. - If such dispute cannot be resolved or settled informally within five (5) days following the issue of the notice by the First Party, upon the initiative of either party such dispute shall be submitted to the Communications and Information Technology Commission (CITC) for resolution. 

16. OTG has the right to destroy the original documents after twelve [12] months of terminating the service unless there is a dispute in place related to this service, according to its regulations and technology applied in OTG including electronically archived records and documents. Archived documents shall be considered valid and authentic evidence in case of legal proceedings as long as it carries the company logo and stamp before the concerned authorities. 

17. The subscriber agrees to receive commercial or promotional or other type of short message service SMS and multimedia service messages MMS from the service provider. 

18. The subscriber is obliged to notify OTG of any subsequent change with respect to his address or phone number. Any communication served at the address mentioned in the contract prior to the receipt of a notification by OTG regarding the change of address or phone number shall fulfill its purpose. 

19. The customer agrees to the service terms and conditions. 

20. In case of any differences between Arabic and English versions of this contract, please refer to Arabic. 

21. Minute Calling Directory 905: Costs 2.00 SAR. 

22. The age of the user or his representative must be Fifteen Hijri years old, and it is not acceptable to establish the service in the name of a person below the mentioned age. 

23. Orbitline Telecom Group (Orbitline Cellular) is a virtual mobile communications network service provider, based on the infrastructure of Mobile Telecommunication Company Saudi Arabia (Zain). 

24. Customers Complaints-Handling Policy 
• Customer is entitled to present his complaints to the service provider, provided that the complaint is submitted within 60 days of the incident, or the disputed bill, unless it was proved that the user was not aware of the bill or the incident at the time of its occurrence. 
• The customer will be informed of the action taken regarding his complaint within 5 days from submitting the complaint. 
• Customer will be given a reference number for his complaint, and the expected duration of time for the procession for their complaint, via a text, electronic, or written message, according to the approved addresses of the parties. 
• Customer will receive a written response to his complaint via a text, electronic, or written message. 
• The customer has the right to escalate his complaint to CITC if he has not accepted the provided solution. 
• The Customer may present and follow up his objections via all open Orbitline Cellular communication channels: 
1. Orbitline Cellular App (IOS - Android). 
2. Orbitline Cellular Social Media Accounts. 
3. Orbitline Cellular Customer Care Call Center, call 900. 

25. The customer is obliged not to send multiple or combined SMS messages (bulk SMS) from mobile phone numbers or personal numbers. In violation of this clause, the company is entitled to apply the regular procedures against the customer as required by the terms and conditions of this contract and in conformity with the regulations of the CST Authority.
",
@"
1. ""مجموعة أوربتلاين تيليكوم"" هي شركة ذات مسؤولية محدودة مسجلة في المملكة العربية السعودية، سجل تجاري رقم 0000000000، ويقع مقر عملها الرسمي في 100 شارع النموذج، حي المثال، مدينة النموذج00000. ولأغراض هذه الشروط، يستخدم مصطلح ""أوربتلاين سيلولار"" أيضا كعلامة تجارية لوصف الخدمات التي تقدمها ""مجموعة أوربتلاين تيليكوم"".

2.تقوم ""مجموعة أوربتلاين تيليكوم"" بتزويد المشترك بالخدمة أو الخدمات المطلوبة، ويستفيد المشترك من الخدمة التي تقدمها "" مجموعة أوربتلاين تيليكوم"" مقابل الرسوم والأجور المحددة في تسعيرة خدمات "" مجموعة أوربتلاين تيليكوم"" والتي اطلع المشترك عليها ووافق على تسديدها، ويجوز لها خفض أو زيادة هذه الأسعار حسب أنظمتها وأنظمة هيئة الاتصالات.

3.يلتزم المشترك بكافة اللوائح والقواعد المنظمة للخدمات المقدمة له.كما يلتزم بتسديد المستحقات التي تترتب على الخدمات المقدمة له أولاً بأول.

4.على المشترك الالتزام بعدم إساءة استخدام الخدمة على النحو الذي يضر بـ “مجموعة أوربتلاين تيليكوم"" أو أحد مشتركيها أو أي شركة مرخص لها، أو الإخلال بالأمن أو بالآداب العامة. وفي حالة عدم الالتزام بذلك يحق لـ “مجموعة أوربتلاين تيليكوم"" اتخاذ الإجراء المناسب والذي يشتمل على سبيل المثال وليس الحصر إنهاء الخدمة متى رأت "" مجموعة أوربتلاين تيليكوم"" ذلك، بدون أن يترتب عليها أي التزامات مالية تجاه المشتركين بالخدمة أو فصل الخدمة نهائيا عن أي مشترك يثبت أنه أساء استخدام الخدمة.

5.تقيد "" مجموعة أوربتلاين تيليكوم"" على حساب المشترك أي مبالغ يتم رصدها على الخدمة، ويكون المشترك مسؤولاً مسؤولية كاملة عن كافة الالتزامات التي تنشأ عن استخدام هذه الخدمة.

6.الحد الأدنى لمدة عقد الاشتراك هي شهر واحد أو أكثر حسب الباقة التي اشترك بها المستخدم والتي اطلع المشترك على شروطها وأحكامها ووافق على الالتزام بها قبل توقيع العقد، مع التزامه بما يترتب على إلغاء العقد من قبله قبل انتهاء الحد الأدنى للعقد.

7.عند طلب المشترك إنهاء الخدمة قبل تأسيسها وتشغيلها له من قبل مقدم الخدمة، فإنه يكون ملزماً أما مقدم الخدمة بدفع التكاليف المترتبة على ذلك.

8.يحق لمقدم الخدمة تعليق الخدمة أو إنهاؤها عن المشترك لأي سبب من الأسباب التالية: -عدم تقديم التأمين المالي الذي يطلبه مقدم الخدمة في الحالات التي يتم طلب التأمين فيها. – في حال إساءة استخدام الخدمة وفقاً للقوانين والأعراف والتقاليد المعمول بها في المملكة. – مخالفة المشترك لأي من الأحكام أو الشروط الواردة في أنظمة هيئة الاتصالات أو عقد الخدمة. – عدم سداد المشترك لمستحقات مقدم الخدمة طبقاً لأي من المواد الواردة في أنظمة هيئة الاتصالات. – عدم تجاوب المشترك بتحديث بياناته عند مطالبته بذلك، أو ثبوت تقديمه بيانات أو معلومات مغلوطة أو مزورة لمقدم الخدمة. – عند وفاة المشترك، أو مغادرته أراضي المملكة بتأشيرة خروج نهائي أو تأشيرة خروج وعودة مع عدم عودته خلال مدة التأشيرة. – إذا ورد طلب التعليق أو الإلغاء من الهيئة أو أي جهة أمنية.

9.لا تقدم "" مجموعة أوربتلاين تيليكوم"" تفاصيل للفواتير بعد مضي 12 شهراً على صدورها، مالم يوجد خلاف قائم على تلك الفاتورة.

10.لا تتحمل الشركة أي مسؤولية نتيجة للأعطال الناجمة عن أي تعديلات في الشبكة من أجل تحسين الخدمة أو أعطال ناتجة عن ظروف أخرى.

11.لا تعد الشركة مسؤولة عن أخطاء مقدمي الخدمة الآخرين الذين يقدمون البنى التحتية الأساسية أو الراديوية أو يكونون مترابطين بها أو الأعطال التي تحدث بسبب ذلك، مالم تكن هي المسؤولة عنها.

12.يجوز للشركة أن تجمع أو تحصل من طالب الخدمة / المشترك أو من أي مصادر أخرى بما في ذلك ""الشركة السعودية للمعلومات الائتمانية""(سمة) على المعلومات التي تحتاجها لتقديم الخدمة أو استمرارها وذلك للتأكد من قدرة المشترك على السداد.ويأذن طالب الخدمة / المشترك بموجب توقيعه على هذا العقد للمصادر المذكورة بإفشاء تلك المعلومات للشركة.وباستثناء اسم طالب الخدمة وعنوانه وأرقام هواتفه المعلنة، تلتزم الشركة بالمحافظة على تلك المعلومات وعدم إفشائها للغير دون موافقة طالب الخدمة / المشترك الكتابية المسبقة، مالم يكن هذا الإفشاء مطلوبا أو مسموحا به بموجب القانون أومن قبل الهيئة أو مطلوبا لأغراض التقاضي لاستعادة ديون الشركة.

13.المسؤوليات والاستثناءات: -مالم تنص هذه الشروط على خلاف ذلك صراحة، ُتستثنى بالقدر الذي يسمح به النظام كافة الشروط والتعهدات التي قد ترد بهذه الاتفاقية بموجب النظام أو غير ذلك. – باستثناء حالة الوفاة أو الأذى البدني التي لا تخضع لأي حدود للمسؤولية، ودون المساس بالبند 4 ،يقتصر الحد الأقصى لكامل مسؤولية ""مجموعة أوربتلاين تيليكوم"" عن أي خسارة يتعرض لها العميل نتيجة أيتصرف أو تقصير بموجب هذه الاتفاقية(سواء كانت تلك الخسارة ناشئة عن إهمال أو خلافه) في أي حالة مفردة أو سلسلة من الحالات المتسلسلة خلال مدة اثني عشر شهراً، على مجموع الرسوم التي حصلت عليها ""مجموعة أوربتلاين تيليكوم"" من العميل لقاء تقديم الخدمة خلال مدة اثنيْ عشر شهراً السابقة لوقوع الحالة المتسببة في تلك المسؤولية(أو إجمالي الرسوم التي حصلت عليها، إذا كانت تلك المدة تقل عن اثنيْ عشر شهراً). – لا تكون ""مجموعة أوربتلاين تيليكوم"" مسؤولة تجاه العميل، تحت أي ظرف من الظروف، عن أي خسارة في الإيرادات أو الأرباح أو المدخرات المتوقعة ولا عن الخسائر أو الأضرار غير المباشرة أو التقصيرية ولا عن أي فقدان للبيانات أو عطبها أو تلفها. – تظل أحكام هذا البند سارية بعد انتهاء هذه الاتفاقية أو إنهائها.

14.حقوق الملكية الفكرية: -لا يوجد في هذه الشروط ما يفسر على أنه يمنح أيا من الطرفين أي ترخيص باستخدام حقوق الملكية الفكرية العائدة إلى الطرف الآخر، أو على أنه يمثل أي تنازل لأي حقوق ملكية فكرية عائدة إلى أحد الطرفين إلى الطرف الآخر. – يعوِض العميل ويحمي ""مجموعة أوربتلاين تيليكوم"" ضد أي خسارة، أو ضرر، أو مسؤولية، أو مصاريف تتكبدها "" مجموعة أوربتلاين تيليكوم"" نتيجة أي اعتداء على حقوق الملكية الفكرية العائدة إلى الغير، بسبب استخدام العميل لشبكة ""مجموعة أوربتلاين تيليكوم"" أو الخدمة المقدمة من ""مجموعة أوربتلاين تيليكوم"" بموجب هذه الشروط.

15.حل النزاعات: -في حالة نشوب أي نزاع يتعلق بهذه الشروط، يدخل الطرفان فورا وبحسن نية في مفاوضات بغية التوصل إلى حل ودي له. – إذا تعذر حل النزاع وتسويته بالطرق غير الرسمية خلال خمسة(5) أيام من إصدار أحد الطرفين إشعار به إلى الطرف الآخر، يحال النزاع بمبادرة من أي من الطرفين إلى هيئة الاتصالات وتقنية المعلومات للفصل به.

16.لـ""مجموعة أوربتلاين تيليكوم"" الحق في إتلاف أو عدم إبراز أصول المستندات بعد مضي(12) اثني عشر شهراً من تاريخ إلغاء الخدمة، مالم يوجد خلاف قائم على هذه الخدمة، وفقا لما لديها من أنظمة وإجراءات تقنية في هذا الشأن بما فيها حفظ المستندات عن طريق الأرشفة الإلكترونية.وما تقدمه ""مجموعة أوربتلاين تيليكوم"" في هذا الشأن يعد مستندا له حجية الإثبات لدى الجهات المختصة بما فيها القضاء طالما أنها تحمل شعار وختم ""مجموعة أوربتلاين تيليكوم"".

17.يوافق المشترك على تلقي رسائل نصية قصيرة ورسائل متعددة الوسائط تسويقية أو غيرها من مقدم الخدمة.

18.يلتزم المشترك بإشعار ""مجموعة أوربتلاين تيليكوم"" بأي تغيير يطرأ على عنوانه أو أرقام الاتصال الخاصة به، ويعتبر العنوان وأرقام الاتصال المدونة في نموذج طلب الخدمة صحيحة ومعتمدة للتواصل مع المشترك مالم يقم المشترك بتغييرها.

19.يوافق العميل على فهمه لشروط تقديم الخدمة.

20.في حال وجود أي اختلاف بين النص العربي لشروط وأحكام هذا العقد والنص الإنجليزي فإن النص العربي هو المعتمد.


21.استعلامات الدليل 905 تكلفتها 2 ريال للدقيقة

22.يجب أن ُيتم عمر المستخدم أو من يمثله نظاماً خمسة عشر عاماً هجرياً ولا يقبل تأسيس الخدمة باسم شخص أقل من هذا العمر، حتى لو كان ممثله النظامي متجاوزاً لهذا العمر.

23.مجموعة أوربتلاين تيليكوم(أوربتلاين سيلولار) هو مقدم خدمة شبكة اتصالات متنقلة افتراضية، يعتمد على البنية التحتية لشركة الاتصالات المتنقلة السعودية(زين).

24.سياسة التعامل مع شكاوى العملاء:
•  يحق للعميل تقديم شكواه إلى مقدم الخدمة على ألا تتجاوز مدة تقديم الشكوى 60 ستون يوماً من تاريخ الواقعة محل الشكوى أومن صدور الفاتورة محل الاعتراض مالم يتبين عدم علم المستخدم بالفاتورة أو تاريخ الواقعة في حينه، وفي حال تجاوز تلك المدة فإن حقه يسقط بالتقادم.
• مع عدم الاخلال بنظام هيئة الاتصالات وتقنية المعلومات سيتم إفادة العميل بالإجراء المتخذ حيال شكواه خلال مدة لا تتجاوز 5 خمسة أيام عمل من تاريخ تقديم الشكوى.
• سيتم تزويد العميل برقم مرجعي لشكواه والمدة المتوقعة لمعالجتها عبر رسالة نصية او الكترونية او ورقية حسب العناوين المعتمدة للأطراف.
• سيتم تزويد العميل برد كتابي على شكواه عبر رسالة نصية أو الكترونية أو ورقية.
• يحق للعميل تقديم شكواه لدى هيئة الاتصالات وتقنية المعلومات في حال عدم قبوله بمعالجة الشكوى.
• يمكن للعميل تقديم اعتراضه ومتابعته عبر كافة قنوات مقدم الخدمة وهي:
1. .تطبيق أوربتلاين سيلولار(IOS – Android).
2. .حسابات التواصل الاجتماعي لشركة أوربتلاين سيلولار.
3. .الاتصال على خدمة عملاء أوربتلاين سيلولار(900(.

25. يلتزم العميل بعدم ارسال رسائل قصيرة متعددة أو مجمعة (Bulk SMS) من ارقام هاتف متنقل او ارقام شخصية وبمخالفة هذا البند يحق للشركة تطبيق الاجراءات النظامية بحق العميل حسب ما تقتضيه أحكام وشروط هذا العقد وبما يتوافق مع تنظيمات هيئة الاتصالات والفضاء والتقنية من تعليق للرقم أو إلغاءه في حال ثبوت مخالفة العميل.
", language)
                }) ;
                // Always added, even when extraSim is null. In that case the MSISDN, serial number
                // and fees values are empty, but the fair-usage and speed lines are still printed.
                // Unlike the other fees, Price is printed through its default ToString with no
                // rounding and no currency word.
                eContractData.Add(new EContractSectionDTO
                {
                    Name = GetByLanguage(EXTRA_SIM, EXTRA_SIM_AR, language),
                    Content = GetByLanguage($"MSISDN: {extraSim?.Msisdn}\n" +
                    $"Serial Number: {extraSim?.ICCID}\n" +
                    $"Fees: {extraSim?.Price}" +
                    $"\nFUP (Fair Usage Policy): applies" +
                    $"\nDownload speed: 200 MB/s" +
                    $"\nDownload speed (beyond FUP): 50 MB/s",
                    $"{extraSim?.Msisdn} :رقم MSISDN\n" +
                    $"{extraSim?.ICCID} :الرقم التسلسلى\n" +
                    $"{extraSim?.Price} :الرسوم" +
                    $"\nFUP (سياسة الاستخدام العادل): تنطبق" +
                    $"\nسرعة التنزيل: 200 ميجا بايت / ثانية" +
                    $"\nسرعة التنزيل (تتجاوز سرعة الاستخدام العادل): 50 ميجا بايت / ثانية)" +
                    $"\n", language)
                });
            // Returns the twelve sections: customer name, contract ID, address, offer details,
            // benefits, fees, offer terms, customer information, employee data, service terms,
            // read more, extra SIM.
            return eContractData;
        }
        /// <summary>
        /// Returns textEn for English and textAr for Arabic. Any other ServiceLanguage value falls
        /// to the discard arm and also gets textEn. Nothing is substituted for null, so a null
        /// Arabic field comes back as null for Arabic callers.
        /// </summary>
        private static string GetByLanguage(string textEn, string textAr, ServiceLanguage language = ServiceLanguage.English)
        {
            
            // The discard arm makes the switch expression exhaustive, so a new enum member added
            // later falls back to English instead of throwing a switch-expression exception.
            return language switch
            {
                ServiceLanguage.English => textEn,
                ServiceLanguage.Arabic => textAr,
                _ => textEn,
            };
        }


        /// <summary>
        /// Returns the one offer-terms section that matches the plan kind, chosen from three fixed
        /// bilingual bullet lists. primaryPlan is dereferenced right away, so a null plan throws a
        /// NullReferenceException. The section title is the same in every branch.
        /// </summary>
        private static EContractSectionDTO GetOfferTerms(PrimaryPlan primaryPlan, ServiceLanguage language)
        {
            // Declared without a value. Every branch below assigns it, which the compiler's
            // definite-assignment check requires before the return. A new branch that does not
            // assign it will not compile.
            EContractSectionDTO eContractData;
            // IsDataPlan is tested before PaymentType, so a data plan always gets the data terms,
            // even when its payment type is Postpaid.
            if (primaryPlan.IsDataPlan)
            {
                // The data-plan list leaves out the voice and SMS charging lines and the billing
                // lines. The English literal opens with a line break, so it starts with an empty
                // line. The Arabic literal starts directly with its first bullet.
                eContractData = new EContractSectionDTO
                {
                    Name = GetByLanguage(OFFER_TERMS, OFFER_TERMS_AR, language),
                    Content = GetByLanguage(
@"
•	The monthly fee entitles a customer to consume the freebies included as part of the package.
•	If a customer desires to consume other services not included as part of the bundle such as off-net, international calls and value added services, customer will be charged for out of bundle usage according to the pre-defined rate and fees. 
•	Charging pulse for data will be per 100KB for Free and charged.
•	Data Freebies will be carried over for the next month till lifetime and will be treated as Giga coin in applicable packages as described on product cards.
•	Postpaid packages are available for customers above 16 years old.
•	If the customer changed the ownership or migrated to another prepaid packages, the freebies within the existing package will be lost.
",
@"•	يسمح للعميل من خلال الاشتراك الشهري باستهلاك الهدايا المجانية المضمنة كجزء من الباقة.
•	إذا رغب العميل في استخدام خدمات أخرى غير مدرجة كجزء من الحزمة مثل مكالمات خارج الشبكة ، دولية ، و VAS ، فسيتم فرض رسوم على العميل للاستخدام خارج الحزمة وفقًا للسعر والرسوم المحددة مسبقًا.
•	ستكون حسبة البيانات المجانية أو بالدفع لكل  100كيلوبايت
•	سيتم ترحيل البيانات المجانية للشهر التالي وسيتم التعامل معها على أنها عملة جيجا في الحزم القابلة للتطبيق كما هو موضح في بطاقات المنتج.
•	باقات الدفع الآجل متوفرة للعملاء فوق 16 سنة للحصول عليها.
•	إذا قام العميل بتغيير الملكية أو الانتقال إلى باقات أخرى مسبقة الدفع ، فستفقد الهدايا المجانية الموجودة في الباقة الحالية.
", language)
                };
            } else
            {
                // Reached only for plans that are not data plans. Only an exact
                // PaymentType.Postpaid match selects the postpaid list.
                if (primaryPlan.PaymentType == PaymentType.Postpaid)
                {
                    // The postpaid list adds to the third list lines on prorated benefits, monthly
                    // bills, the default credit limit, postpaid pay-as-you-go rates and the
                    // deposit refund. Bullets are tab-indented except the last three, which use
                    // spaces. That layout is copied into Content exactly as written in the source.
                    eContractData = new EContractSectionDTO
                    {
                        Name = GetByLanguage(OFFER_TERMS, OFFER_TERMS_AR, language),
                        Content = GetByLanguage(
    @"
•	The monthly fee entitles a customer to consume the freebies included as part of the package.
•	If a customer desires to consume other services not included as part of the bundle such as off-net, international calls and value added services, customer will be charged for out of bundle usage according to the pre-defined rate and fees. 
•	Charging pulse for freebies local minutes will be 30 seconds.
•	Charging pulse for freebies international minutes will be 60 seconds.
•	Charging pulse for “Pay as you go” (PAYG) will be 30 seconds.
•	Charging pulse for international “Pay as you go” (PAYG) will be 60 seconds.
•	Charging pulse for data will be per 100KB for Free and charged.
•	Charging pulse for SMS will be by count.
•	Benefits will be prorated upon activation date.
•	Data Freebies will be carried over for the next month till lifetime and will be treated as Giga coin in applicable packages as described on product cards.
•	The usage of Local Voice freebies is limited to customers within KSA only.
•	In case if customer subscribe to any add-on, the priority will be first for the main package benefits and then from add-ons.
•	Postpaid packages are available for customers above 16 years old.
•	Customers can subscribe to Xtra International & Xtra Roaming bundles. 
•	Bills will be issued end of each month for users subscribed to postpaid plans.
•	Credit limit by default will be 400 SAR for Postpaid.
•	All Postpaid PAYG rates are 0.25 SAR except the Video Call is 0.8 SAR.
•	Postpaid Customers must pay deposit amount equal to the bundle subscription value when activating the line. The deposit amount will be refunded after 3 full Bill cycles. 
•	If the customer changed the ownership or migrated to another prepaid packages, the freebies within the existing package will be lost.
•	Multi-SIM is available for Prepaid and Postpaid as per product card benefits displayed for each bundle.
•   In the event of changing the SIM card from electronic to traditional, the customer will lose the offer and the original package fee will be charged.
•   The customer will lose the eSIM promotion in case of cancellation of the automatic renewal.
•   After the renewal date, the customer will get 10 days as a notice period to renew the service automatically, if the renewal is not within the period, the customer will lose the offer.
",
    @"•	يسمح للعميل من خلال الاشتراك الشهري باستهلاك الهدايا المجانية المضمنة كجزء من الباقة.
•	إذا رغب العميل في استخدام خدمات أخرى غير مدرجة كجزء من الحزمة مثل مكالمات خارج الشبكة ، دولية ، و VAS ، فسيتم فرض رسوم على العميل للاستخدام خارج الحزمة وفقًا للسعر والرسوم المحددة مسبقًا.
•	ستكون حسبة الدقائق المحلية لكل 30 ثانية
•	ستكون حسبة الدقائق الدولية لكل 60 ثانية
•	ستكون حسبة الدفع حسب الاستخدام كل 30 ثانية PAYG .
•	ستكون حسبة الدفع حسب الاستخدام الدولية ستكون كل 60 ثانية PAYG .
•	ستكون حسبة البيانات المجانية أو بالدفع لكل  100كيلوبايت
•	ستكون حسبة الرسائل القصيرة بعدد الرسائل المستخدمة.
•	سيتم تقسيم المزايا بالتناسب عند تاريخ التنشيط.
•	سيتم ترحيل البيانات المجانية للشهر التالي وسيتم التعامل معها على أنها عملة جيجا في الحزم القابلة للتطبيق كما هو موضح في بطاقات المنتج.
•	يقتصر استخدام خدمة المكالمات المحلية المجانية على العملاء داخل المملكة العربية السعودية فقط.
•	في حالة اشتراك العميل في أي إضافة ، ستكون الأولوية أولاً لمزايا الحزمة الرئيسية ثم من الإضافات.
•	باقات الدفع الآجل متوفرة للعملاء فوق 16 سنة للحصول عليها.
•	يمكن للعملاء الاشتراك في باقات Xtra International و Xtra Roaming
•	سيتم إصدار الفاتورة في نهاية كل شهر لمشتركي الدفع الآجل.
•	سيكون حد الائتمان افتراضيًا 400 ريال سعودي للخطوط المفوترة.
•	جميع أسعار الدفع الآجل في حسبة الدفع حسب الاستخدام PAYG هي 0.25 ريال سعودي باستثناء مكالمة الفيديو هي 0.8 ريال سعودي.
•	يجب على عملاء الدفع الآجل دفع وديعة مساوية لقيمة اشتراك الباقة عند تفعيل الخط. سيتم استرداد مبلغ الإيداع بعد 3 دورات فاتورة كاملة.
•	إذا قام العميل بتغيير الملكية أو الانتقال إلى باقات أخرى مسبقة الدفع ، فستفقد الهدايا المجانية الموجودة في الباقة الحالية.
•	بطاقات SIM المتعددة متاحة للدفع المسبق والدفع الآجل وفقًا لمزايا بطاقة المنتج الموضحة لكل باقة.
•   في حال تغيير الشريحة من الكترونية الى تقليدية سيفقد العميل العرض ويتم احتساب رسوم الباقة الأصلية.
•   سيفقد العميل العرض الترويجي للشريحة الالكترونية في حال إلغاء التجديد التلقائي.
•   بعد تاريخ التجديد، سيحصل العميل على 10 يوم كمهلة لتجديد الخدمة تلقائيا، في حال عدم التجديد خلال المدة سيفقد العميل العرض.
", language)
                    };
                }
                else
                {
                    // Covers every payment type other than Postpaid. It quotes prepaid
                    // pay-as-you-go rates and has none of the billing, credit-limit or deposit
                    // lines. The Arabic literal ends with an extra blank line before the closing
                    // quote.
                    eContractData = new EContractSectionDTO
                    {
                        Name = GetByLanguage(OFFER_TERMS, OFFER_TERMS_AR, language),
                        Content = GetByLanguage(
@"
•	The monthly fee entitles a customer to consume the freebies included as part of the package.
•	If a customer desires to consume other services not included as part of the bundle such as off-net, international calls and value added services, customer will be charged for out of bundle usage according to the pre-defined rate and fees. 
•	Charging pulse for freebies local minutes will be 30 seconds.
•	Charging pulse for freebies international minutes will be 60 seconds.
•	Charging pulse for “Pay as you go” (PAYG) will be 30 seconds.
•	Charging pulse for international “Pay as you go” (PAYG) will be 60 seconds.
•	Charging pulse for data will be per 100KB for Free and charged.
•	Charging pulse for SMS will be by count.
•	Data Freebies will be carried over for the next month till lifetime and will be treated as Giga coin in applicable packages as described on product cards.
•	The usage of Local Voice freebies is limited to customers within KSA only.
•	In case if customer subscribe to any add-on, the priority will be first for the main package benefits and then from add-ons.
•	Postpaid packages are available for customers above 16 years old.
•	Customers can subscribe to Xtra International & Xtra Roaming bundles.
•	All Prepaid PAYG rates are 0.40 SAR except for the Video Call is 0.8 SAR. 
•	If the customer changed the ownership or migrated to another prepaid packages, the freebies within the existing package will be lost.
•	Multi-SIM is available for Prepaid and Postpaid as per product card benefits displayed for each bundle.
•   In the event of changing the SIM card from electronic to traditional, the customer will lose the offer and the original package fee will be charged.
•   The customer will lose the eSIM promotion in case of cancellation of the automatic renewal.
•   After the renewal date, the customer will get 10 days as a notice period to renew the service automatically, if the renewal is not within the period, the customer will lose the offer.
",
@"•	يسمح للعميل من خلال الاشتراك الشهري باستهلاك الهدايا المجانية المضمنة كجزء من الباقة.
•	إذا رغب العميل في استخدام خدمات أخرى غير مدرجة كجزء من الحزمة مثل مكالمات خارج الشبكة ، دولية ، و VAS ، فسيتم فرض رسوم على العميل للاستخدام خارج الحزمة وفقًا للسعر والرسوم المحددة مسبقًا.
•	ستكون حسبة الدقائق المحلية لكل 30 ثانية
•	ستكون حسبة الدقائق الدولية لكل 60 ثانية
•	ستكون حسبة الدفع حسب الاستخدام كل 30 ثانية PAYG .
•	ستكون حسبة الدفع حسب الاستخدام الدولية ستكون كل 60 ثانية PAYG .
•	ستكون حسبة البيانات المجانية أو بالدفع لكل  100كيلوبايت
•	ستكون حسبة الرسائل القصيرة بعدد الرسائل المستخدمة.
•	سيتم ترحيل البيانات المجانية للشهر التالي وسيتم التعامل معها على أنها عملة جيجا في الحزم القابلة للتطبيق كما هو موضح في بطاقات المنتج.
•	يقتصر استخدام خدمة المكالمات المحلية المجانية على العملاء داخل المملكة العربية السعودية فقط.
•	في حالة اشتراك العميل في أي إضافة ، ستكون الأولوية أولاً لمزايا الحزمة الرئيسية ثم من الإضافات.
•	باقات الدفع الآجل متوفرة للعملاء فوق 16 سنة للحصول عليها.
•	يمكن للعملاء الاشتراك في باقات Xtra International و Xtra Roaming
•	جميع أسعار الدفع المسبق في حسبة الدفع حسب الاستخدام PAYG هي 0.40 ريال سعودي باستثناء مكالمة الفيديو هي 0.8 ريال سعودي.
•	إذا قام العميل بتغيير الملكية أو الانتقال إلى باقات أخرى مسبقة الدفع ، فستفقد الهدايا المجانية الموجودة في الباقة الحالية.
•	بطاقات SIM المتعددة متاحة للدفع المسبق والدفع الآجل وفقًا لمزايا بطاقة المنتج الموضحة لكل باقة.
•   في حال تغيير الشريحة من الكترونية الى تقليدية سيفقد العميل العرض ويتم احتساب رسوم الباقة الأصلية.
•   سيفقد العميل العرض الترويجي للشريحة الالكترونية في حال إلغاء التجديد التلقائي.
•   بعد تاريخ التجديد، سيحصل العميل على 10 يوم كمهلة لتجديد الخدمة تلقائيا، في حال عدم التجديد خلال المدة سيفقد العميل العرض.

", language)
                    };
                }
            }
            
            // Returns a single section. Callers add it directly to their list without checking it.
            return eContractData;
        }
        
    }
}
