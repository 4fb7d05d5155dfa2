/*
 * Exposes one fixed Guid, built once, which the native trust query passes to its verifier.
 */
using System;

internal static class IdentifierProvider
{	public static Guid GetIdentifier()
	{
		return _identifier;
	}

	private static readonly Guid _identifier = new Guid
		(11191659, -12988, 4560, new byte[] 
		{ 140, 194, 0, 192, 79, 194, 149, 238 });
}
