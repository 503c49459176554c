/*
 * Response bundling an order's parameters, totals, startups, shortcuts and dashboard items. Every
 * list starts empty, so a consumer can iterate any of them without a null check unless a payload
 * explicitly sets one to null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Dashboard;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class OrderParameterResponseRev : Response
	{
		public List<Parameter> Parameters { get; set; } = new List<Parameter>();
		public List<Total> Totals { get; set; } = new List<Total>();
		public List<Startup> Startups { get; set; } = new List<Startup>();
		public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();
		public List<DashboardItem> DashboardItems { get; set; } = new List<DashboardItem>();
	}
}
