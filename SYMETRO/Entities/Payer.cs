/*
 * Loads one payer's name and address fields from a data row into typed attribute objects, builds a
 * multi-line postal address from them, and can also gather the payer's transactions from a second
 * table. Every Populate overload goes through Populate(DataRow), which binds the columns and then
 * rebuilds the address, so the transaction filters can rely on PayerID already being set. ToXml
 * and ToXmlForStatement write the same Row element, with one child per field plus the
 * carried-forward balance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using SYMETRO.Entities;


namespace SYMETRO.Entities
{
	public class Payer
	{
			public Payer()
			{
			}
		/// <summary>
		/// The row is bound first because the filter below compares each transaction's payer_id
		/// with the PayerID that binding sets. The transaction list is replaced rather than
		/// appended to, so calling this twice keeps only the latest matches.
		/// </summary>
		public void Populate(DataRow row, DataTable dataTableTransactions)
		{
			this.Populate(row);
			this.transactions = new Transactions();
			foreach (DataRow transactionRow in dataTableTransactions.Rows)
			{
				// payer_id is unboxed directly, so a DBNull or non-int value throws
				// InvalidCastException.
				if ((int)transactionRow["payer_id"] == this.PayerID)
				{
					Transaction transaction = new Transaction();
					transaction.Populate(transactionRow);
					this.transactions.Add(transaction);
				}
			}
		}
		/// <summary>
		/// Each column is copied into its attribute object through SqlBinding.BindAttribute.
		/// payerStudentLinkID and bfBalance are not bound here and keep whatever was set through
		/// their properties.
		/// </summary>
		public void Populate(DataRow row)
		{
			SqlBinding.BindAttribute(row, "payer_ref", this.payerRef);
			SqlBinding.BindAttribute(row, "payer_name", this.payerName);
			SqlBinding.BindAttribute(row, "payer_salutation", this.payerSalutation);
			SqlBinding.BindAttribute(row, "apartment", this.apartment);
			SqlBinding.BindAttribute(row, "house_name", this.houseName);
			SqlBinding.BindAttribute(row, "house_number", this.houseNumber);
			SqlBinding.BindAttribute(row, "street", this.street);
			SqlBinding.BindAttribute(row, "district", this.district);
			SqlBinding.BindAttribute(row, "town", this.town);
			SqlBinding.BindAttribute(row, "county", this.county);
            SqlBinding.BindAttribute(row, "country", this.country);
			SqlBinding.BindAttribute(row, "postcode", this.postCode);
			SqlBinding.BindAttribute(row, "payer_id", this.payerID);
			SqlBinding.BindAttribute(row, "is_a_company_payer", this.isACompanyPayer);
			SqlBinding.BindAttribute(row, "billing_name", this.billingName);
			// This must come after all the bindings, since the address is built from the fields
			// just bound, including isACompanyPayer and billingName.
			this.constructPayerAddress();
		}
		/// <summary>
		/// Scans the whole payer table instead of stopping at the first match, so if several rows
		/// share payerId the last one wins. Its transaction list, filtered by both payer and
		/// payer-student link, replaces any earlier one, and with no match nothing changes.
		/// </summary>
		public void Populate(DataTable payer, DataTable dataTableTransactions, int payerId, int payerStudentLinkId)
		{
			foreach (DataRow row in payer.Rows)
			{
				if ((int)row["payer_id"] == payerId)
				{
					this.Populate(row);
					this.transactions = new Transactions();
					foreach (DataRow transactionRow in dataTableTransactions.Rows)
					{
						if ((int)transactionRow["payer_id"] == this.PayerID && (int)transactionRow["payer_student_link_id"] == payerStudentLinkId)
						{
							Transaction transaction = new Transaction();
							transaction.Populate(transactionRow);
							this.transactions.Add(transaction);
						}
					}
				}
			}
		}
		/// <summary>
		/// Binds every row whose payer_id matches; if none match, the payer keeps its previous
		/// values and its transactions are untouched.
		/// </summary>
		public void Populate(DataTable payer, int payerId)
		{
			foreach (DataRow row in payer.Rows)
			{
				if ((int)row["payer_id"] == payerId)
				{
					this.Populate(row);
				}
			}
		}
		/// <summary>
		/// Builds the address lines in this order, skipping any that are blank after trimming:
		/// billing name for company payers, apartment and house name, house number and street,
		/// district, town, county, country, postcode. For example, apartment "Flat 2", an empty
		/// house name, house number "10", street "Mill Lane", town "Northby" and postcode "AB1 2CD"
		/// give four lines: "Flat 2", "10 Mill Lane", "Northby", "AB1 2CD".
		/// </summary>
		private void constructPayerAddress()
		{
			List<string> payerAddress = new List<string>();
			List<string> streetItems = new List<string>();
			List<string> numberStreetItems = new List<string>();
			
			if (Convert.ToString(this.apartment).Trim().Length > 0)
			{
				streetItems.Add(Convert.ToString(this.apartment).Trim());
			}
			if (Convert.ToString(this.houseName).Trim().Length > 0)
			{
				streetItems.Add(Convert.ToString(this.houseName).Trim());
			}
			// Joining only the non-empty parts avoids doubled or trailing spaces. If both parts
			// are empty the result is an empty string, which the checks further down drop.
			string houseApartment = string.Join(" ", streetItems.ToArray());
            if (Convert.ToString(this.houseNumber).Trim().Length > 0)
			{
				numberStreetItems.Add(Convert.ToString(this.houseNumber).Trim());
			}
			if (Convert.ToString(this.street).Trim().Length > 0)
			{
				numberStreetItems.Add(Convert.ToString(this.street).Trim());
			}
			string houseNumberStreet = string.Join(" ", numberStreetItems.ToArray());
			// The billing name becomes the first line only when the payer is flagged as a company;
			// otherwise it is left out even if filled in.
			if ((isACompanyPayer.Value) && Convert.ToString(this.billingName).Trim().Length > 0)
			{
				payerAddress.Add(Convert.ToString(this.billingName).Trim());
			}
            if (houseApartment.Trim().Length > 0)
			{
				payerAddress.Add(houseApartment);
			}
            if (houseNumberStreet.Trim().Length > 0)
			{
				payerAddress.Add(houseNumberStreet);
			}
			if (this.District.Trim().Length > 0)
			{
				payerAddress.Add(this.District.Trim());
			}
			if (this.Town.Trim().Length > 0)
			{
				payerAddress.Add(this.Town.Trim());
			}
			if (this.County.Trim().Length > 0)
			{
				payerAddress.Add(this.County.Trim());
			}
			// Looks up the current school's country in the cache. index is -1 when that country is
			// not there, and then the payer's country is never printed.
			int index = LookupCache.Countries.IndexOf(Cache.CurrentSchool.CountryID);
            // The country line is added only when it is non-empty and differs from the school's
            // own country description, using an exact, case-sensitive string comparison. A payer
            // in the school's country therefore gets no country line.
            if (index > -1 && LookupCache.Countries[index].Description != null && LookupCache.Countries[index].Description != this.Country.Trim() && this.Country.Trim().Length > 0)
			{
				payerAddress.Add(this.Country.Trim());
			}

			if (Convert.ToString(postCode).Trim().Length > 0)
			{
				payerAddress.Add(Convert.ToString(postCode).Trim());
			}

			// Lines are separated by Environment.NewLine, so the text uses the platform's line
			// ending; an all-blank address yields an empty string.
			this.PayerAddress = string.Join(Environment.NewLine, payerAddress.ToArray());
		}
		/// <summary>
		/// Returns a detached Row element that the caller appends; the children are written in a
		/// fixed order under these exact element names.
		/// </summary>
		public XmlElement ToXml(XmlDocument document)
		{
			XmlElement tableRow = null;

			XmlElement rootElement = document.CreateElement("Row");

			tableRow = document.CreateElement("payer_ref");
			tableRow.InnerText = payerRef.Value;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("payer_name");
			tableRow.InnerText = this.PayerName;
			rootElement.AppendChild(tableRow);


			tableRow = document.CreateElement("payer_salutation");
			tableRow.InnerText = this.PayerSalutation;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("payer_address");
			tableRow.InnerText = this.PayerAddress;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("apartment");
			tableRow.InnerText = this.Apartment;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("house_name");
			tableRow.InnerText = this.HouseName;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("house_number");
			tableRow.InnerText = this.HouseNumber.ToString();
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("street");
			tableRow.InnerText = this.Street;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("district");
			tableRow.InnerText = this.District;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("town");
			tableRow.InnerText = this.Town;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("county");
			tableRow.InnerText = this.County;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("country");
			tableRow.InnerText = this.Country;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("post_code");
			tableRow.InnerText = this.postCode.Value;
			rootElement.AppendChild(tableRow);	

			// No Populate overload binds bfBalance, so this writes whatever was assigned through
			// BFbalance or BFBalanceAttribute.
			tableRow = document.CreateElement("PayerBFBalance");
			tableRow.InnerText = this.bfBalance.Value.ToString();
			rootElement.AppendChild(tableRow);

			return rootElement;
		}

		/// <summary>
		/// Produces the same element names and order as ToXml. It reads the reference and postcode
		/// through the public accessors instead of the fields, and those accessors return the same
		/// attribute values.
		/// </summary>
		public XmlElement ToXmlForStatement(XmlDocument document)
		{
			XmlElement tableRow = null;

			XmlElement rootElement = document.CreateElement("Row");

			tableRow = document.CreateElement("payer_ref");
			tableRow.InnerText = this.PayerRef;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("payer_name");
			tableRow.InnerText = this.PayerName;
			rootElement.AppendChild(tableRow);


			tableRow = document.CreateElement("payer_salutation");
			tableRow.InnerText = this.PayerSalutation;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("payer_address");
			tableRow.InnerText = this.PayerAddress;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("apartment");
			tableRow.InnerText = this.Apartment;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("house_name");
			tableRow.InnerText = this.HouseName;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("house_number");
			tableRow.InnerText = this.HouseNumber.ToString();
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("street");
			tableRow.InnerText = this.Street;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("district");
			tableRow.InnerText = this.District;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("town");
			tableRow.InnerText = this.Town;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("county");
			tableRow.InnerText = this.County;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("country");
			tableRow.InnerText = this.Country;
			rootElement.AppendChild(tableRow);

			tableRow = document.CreateElement("post_code");
			tableRow.InnerText = this.PostCodeAttribute.Value;
			rootElement.AppendChild(tableRow);	

			tableRow = document.CreateElement("PayerBFBalance");
			tableRow.InnerText = this.bfBalance.Value.ToString();
			rootElement.AppendChild(tableRow);

			return rootElement;
		}

		public ValidationErrors Errors = new ValidationErrors();
	
	#region Properties
		public int PayerID {
			get{return payerID.Value;}
			set{payerID.Value = value;}
		}
		public string PayerName {
			get{return payerName.Value;}
			set{payerName.Value = value;}
		}
		public string PayerRef {
			get{return payerRef.Value;}
			set{payerRef.Value = value;}
		}
		public string PayerAddress {
			get{return payerAddress.Value;}
			set{payerAddress.Value = value;}
		}
		public string PayerSalutation {
			get{return payerSalutation.Value;}
			set{payerSalutation.Value = value;}
		}
		public string Apartment {
			get{return apartment.Value;}
			set{apartment.Value = value;}
		}
		public string HouseName {
			get{return houseName.Value;}
			set{houseName.Value = value;}
		}
		public string HouseNumber {
			get{return houseNumber.Value;}
			set{houseNumber.Value = value;}
		}
		public string Street {
			get{return street.Value;}
			set{street.Value = value;}
		}
		public string District {
			get{return district.Value;}
			set{district.Value = value;}
		}
		public string Town {
			get{return town.Value;}
			set{town.Value = value;}
		}
		public string County {
			get{return county.Value;}
			set{county.Value = value;}
		}
		public string Country {
			get{return country.Value;}
			set{country.Value = value;}
		}
		public double BFbalance {
			get { return bfBalance.Value; }
			set { bfBalance.Value = value; }
		}
		public int PayerStudentLinkID {
			get{return payerStudentLinkID.Value;}
			set{payerStudentLinkID.Value = value;}
		}

		/// <summary>
		/// The Attribute properties hand out the attribute objects themselves rather than their
		/// values, so code holding one can change the payer's field directly.
		/// </summary>
		public StringAttribute PayerRefAttribute {
			get{return payerRef;}
		}
		public IntegerAttribute PayerIDAttribute {
			get{return payerID;}
		}
		public StringAttribute PayerNameAttribute {
			get{return payerName;}
		}
		public StringAttribute PayerAddressAttribute {
			get{return payerAddress;}
		}
		public StringAttribute PayerSalutationAttribute {
			get{return payerSalutation;}
		}
		public StringAttribute ApartmentAttribute {
			get{return apartment;}
		}
		public StringAttribute HouseNameAttribute {
			get{return houseName;}
		}
		public StringAttribute HouseNumberAttribute {
			get{return houseNumber;}
		}
		public StringAttribute StreetAttribute {
			get{return street;}
		}
		public StringAttribute DistrictAttribute {
			get{return district;}
		}
		public StringAttribute TownAttribute {
			get{return town;}
		}
		public StringAttribute CountyAttribute {
			get{return county;}
		}
		public StringAttribute CountryAttribute {
			get{return country;}
		}
		public StringAttribute PostCodeAttribute {
			get { return postCode; }
		}
		public DoubleAttribute BFBalanceAttribute {
			get { return bfBalance; }
		}
		public IntegerAttribute PayerStudentLinkIDAttribute {
			get { return payerStudentLinkID; }
		}

		private StringAttribute payerRef = new StringAttribute(0, 20, InformationDomainEnum.Unknown);
		private StringAttribute payerName= new StringAttribute(0, 100, InformationDomainEnum.Unknown);
		private StringAttribute payerSalutation = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private IntegerAttribute payerID = new IntegerAttribute(InformationDomainEnum.Unknown);
		private StringAttribute payerAddress= new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute apartment = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute houseName = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute houseNumber = new StringAttribute(0, 100, InformationDomainEnum.Unknown);
		private StringAttribute street = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute district = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute town = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute county = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute country = new StringAttribute(0, 200, InformationDomainEnum.Unknown);
		private StringAttribute postCode = new StringAttribute(0, 60, InformationDomainEnum.Unknown);
		private DoubleAttribute bfBalance = new DoubleAttribute(InformationDomainEnum.Unknown);
		private IntegerAttribute payerStudentLinkID = new IntegerAttribute(InformationDomainEnum.Unknown);
		private BoolAttribute isACompanyPayer = new BoolAttribute(InformationDomainEnum.Unknown);
		private StringAttribute billingName = new StringAttribute(0, 100, InformationDomainEnum.Unknown);

		#endregion

		/// <summary>
		/// The Populate overloads that take a transaction table replace this with a fresh
		/// Transactions; the overloads that take only a row or a payer table leave it as it is.
		/// </summary>
		public Transactions transactions = new Transactions();
	}
}
