/*
 * Carries one business's profile as plain settable properties: trading name, address parts,
 * contact numbers, owner names and a set of identifiers. Nothing here validates, formats or links
 * the values, so callers fill and read them directly.
 */
namespace ValriTia
{
    /// <summary>
    /// Until a caller assigns them, every string member is null and AcctDays is zero, so code that
    /// reads an unfilled profile must handle null strings.
    /// </summary>
    public class MedicBusiness
    {
        /// <summary>
        /// Business name
        /// </summary>
        public string BName { get; set; }

        /// <summary>
        /// Business Address
        /// </summary>
        public string BAddr { get; set; }

        /// <summary>
        /// Business Location
        /// </summary>
        public string BCity { get; set; }

        /// <summary>
        /// Business region
        /// </summary>
        public string BState { get; set; }

        /// <summary>
        /// Business Country
        /// </summary>
        public string BCountry { get; set; }

        /// <summary>
        /// Business email Address
        /// </summary>
        public string BEmail { get; set; }

        /// <summary>
        /// Business contact (Md. Phone)
        /// </summary>
        public string BP1 { get; set; }

        /// <summary>
        /// Business contact (Landline)
        /// </summary>
        public string BP2 { get; set; }

        /// <summary>
        /// Store Owner firstname
        /// </summary>
        public string FName { get; set; }

        /// <summary>
        /// Store Owner lastname
        /// </summary>
        public string LName { get; set; }

        /// <summary>
        /// Business Unique ID
        /// </summary>
        public string CustID { get; set; }

        public string RegistID { get; set; }

        /// <summary>
        /// AcctDays is the only numeric member, and nothing here limits its range or gives it a
        /// default other than zero.
        /// </summary>
        public int AcctDays { get; set; }

        public string HostName { get; set; }

        public string AppID { get; set; }

    }

}
