/*
 * Carries a user's identity, session token and API key as a data contract, in which only UserID,
 * Token and ApiKey are serialized. Setting IssuedTimestamp also moves ValidThrough to five minutes
 * later, so the two values stay in step. A static slot holds one token for outgoing calls;
 * Initialize and the Outgoing setter both fill that slot, and every caller shares it.
 */
using System;
using System.Runtime.Serialization;

namespace Dratavo.CloudServices.Models
{
	[DataContract(Namespace = "urn:Dratavo.FriendsService:v1")]
	public sealed class AuthenticationToken
	{
		public const string HeaderName = "AuthenticationToken";
		public const string HeaderNamespace = "urn:Dratavo.FriendsService:v1";
		public const string HttpHeaderName = "AuthenticationToken";
		public const string LegacyHttpHeaderName = "X-Auth-Token";
		public const string HttpCookieName = "DratavoAuthToken";

		private static readonly TimeSpan TokenGracePeriod = TimeSpan.FromMinutes(5);

		private long _issuedTimestamp;

		[DataMember]
		public int UserID { get; set; }

		[DataMember]
		public string Token { get; set; }

		public string Username { get; set; }
		[DataMember]
		public string ApiKey { get; set; }
		public bool HasPremium { get; set; }
		public bool IsAnonymous { get; set; }
		public bool IsInvalid { get; set; }
		public bool IsApiRequest { get; set; }
		public bool IsFromCookie { get; set; }

		public long ValidThrough { get; private set; }

		public long IssuedTimestamp
		{
			get
			{
				return this._issuedTimestamp;
			}
			set
			{
				this._issuedTimestamp = value;
				// Adds 300000 milliseconds, so a token issued at 1000 gets a ValidThrough of
				// 301000.
				this.ValidThrough = value + (long)TokenGracePeriod.TotalMilliseconds;
			}
		}

		/// <summary>
		/// Sets only UserID, and every other property keeps its default.
		/// </summary>
		public static AuthenticationToken FromHeaders(int userID)
		{
			return new AuthenticationToken
			{
				UserID = userID
			};
		}

		private static AuthenticationToken _outgoing;

		/// <summary>
		/// Replaces any earlier outgoing token, and apiKey stays null when it is omitted.
		/// </summary>
		public static void Initialize(int userID, string token, string apiKey=null)
		{
			_outgoing = new AuthenticationToken
			{
				UserID = userID,
				Token = token,
				ApiKey = apiKey
			};
		}

		public static AuthenticationToken Outgoing
		{
			get { return _outgoing; }
			set { _outgoing = value; }
		}
	}
}
