/*
 * Mutable holder for the current sign-in: token, login identifier, user and optional UTC
 * validation and expiry times, set by callers.
 */
using POS.Shared.Dtos;
using POS.Shared.Services;
using System;

namespace POS.Hybrid.Services
{
	public class HybridAuthSessionState
	{
		public string SessionToken { get; set; }

		/// <summary>
		/// Starts empty, unlike SessionToken, which starts null.
		/// </summary>
		public string LoginIdentifier { get; set; } = "";

		public ClientRememberedSessionStore RememberedSession
		{
			get
			{
				return null;
			}
		}

		public AuthUserDto CurrentUser { get; set; }

		public DateTime? LastValidatedAtUtc { get; set; }

		public DateTime? TokenExpiresAtUtc { get; set; }
	}
}
