/*
 * Wraps a collect status that is read from or written to the JSON field "status".
 */
using Newtonsoft.Json;

namespace SelbeVia.Core.Business
{
	public class CollectStatusInfo
	{
		[JsonProperty("status")]
		public CollectStatus Status { get; set; }
	}
}
