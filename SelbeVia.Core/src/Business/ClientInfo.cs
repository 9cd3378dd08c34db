/*
 * Holds descriptive data about a client application and the kinds of authorization it has. The
 * authorization values serialize as the upper-case names given in their EnumMember attributes.
 */
using System.Collections.Generic;

namespace SelbeVia.Core.Business
{
	public class ClientInfo
	{
		public string CGU { get; set; }
		public string Logo { get; set; }
		public string Name { get; set; }
		public string Status { get; set; }
		public string Support { get; set; }

		public IList<ClientAppAuthorizationType> ClientAppAuthorizations { get; set; }
	}

	public enum ClientAppAuthorizationType
	{
		[System.Runtime.Serialization.EnumMember(Value = "EXTERNAL_FOLDER")]
		EXTERNAL_FOLDER = 0x0,

		[System.Runtime.Serialization.EnumMember(Value = "LOCAL_DOCUMENT")]
		LOCAL_DOCUMENT = 0x1,
	}
}
