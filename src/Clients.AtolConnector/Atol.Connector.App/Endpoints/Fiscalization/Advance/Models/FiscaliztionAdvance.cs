/*
 * Request body for an advance fiscalization, serialized by AtolConnectorClient with Json.NET under
 * these property names: source and external id, order number and date, customer email, store
 * department, the amount and its split into VAT groups.
 */
using System;
using System.Collections.Generic;

namespace Atol.Connector.App.Endpoints.Fiscalization.Advance.Models
{
	public class FiscaliztionAdvance
	{
		public string Source { get; set; }
		public string ExternalId { get; set; }
		public FiscalizationOrder Order { get; set; }
		public FiscalizationCustomer Customer { get; set; }
		public decimal Amount { get; set; }
		public string StoreDepartmentId { get; set; }
		public List<VatGroup> VatGroups { get; set; }
	}

	public class FiscalizationOrder
	{
		public string Number { get; set; }
		public DateTime Date { get; set; }
	}

	public class FiscalizationCustomer
	{
		public string Email { get; set; }
	}

	public class VatGroup
	{
		/// <summary>
		/// A null percent is written as JSON null.
		/// </summary>
		public int? VatPercent { get; set; }
		public decimal Amount { get; set; }
		public decimal VatSum { get; set; }
	}
}
