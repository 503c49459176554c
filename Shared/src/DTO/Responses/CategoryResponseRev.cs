/*
 * Response carrying a CategorySet and its category list, and the list starts empty rather than
 * null.
 */
using AirServices.DTO.Responses.Base;
using Shared.Ordering.Auxiliary;
using System.Collections.Generic;

namespace AirServices.DTO.Responses
{
	public class CategoryResponseRev : Response
	{
		public CategorySet CategorySet { get; set; }
		public List<Category> Categories { get; set; } = new List<Category>();
	}
}
