/*
 * Reads the PKCS #7 signatures embedded in a file through CryptoAPI, with the message handle and
 * the LocalAlloc buffers wrapped in SafeHandle subclasses so that disposing them frees the native
 * resource. GetFileSignatures opens the file's message, and ReadSignatures reads each message
 * parameter in two calls: one with an empty buffer to learn the size, then one with a buffer of
 * that size. A runner picks one registration action from command-line switches and exits with its
 * result, and small holder types carry results and name lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Reads the signatures embedded in a signed file.
/// </summary>
internal static class SignatureReader
{
	private const uint ObjectFile = 1;

	private const uint ContentFlagPkcs7SignedEmbed = 1024;

	private const uint FormatFlagBinary = 2;

	private const uint ContentParam = 2;

	private const uint SignerCountParam = 5;

	private const uint SignerInfoParam = 6;

	/// <summary>
	/// CryptQueryObject reports this error when the file has no embedded signature in the requested
	/// form, so the file is treated as unsigned rather than as a failure.
	/// </summary>
	private const int NoMatch = -2146885623;

	public static IReadOnlyList<Signature> GetFileSignatures(string path)
	{
		// The out argument replaces this value, and the failure path returns or throws before the
		// handle is used, so the shared invalid instance is never disposed here.
		SafeNativeHandle message = SafeNativeHandle.GetShared();
		uint encodingType, contentType, formatType;
		if (!NativeMethods.CryptQueryObject(ObjectFile, path, ContentFlagPkcs7SignedEmbed, FormatFlagBinary, 0u, out encodingType, out contentType, out formatType, IntPtr.Zero, out message, IntPtr.Zero))
		{
			int error = Marshal.GetLastWin32Error();
			if (error == NoMatch)
			{
				return Array.Empty<Signature>();
			}
			throw new Win32Exception(error, "Failed to extract signature.");
		}

		// Disposing the message handle closes it through CryptMsgClose, but only after every
		// signer has been read from it.
		using (message)
		{
			if (message.IsInvalid || message.IsClosed)
			{
				return Array.Empty<Signature>();
			}
			return ReadSignatures(message);
		}
	}

	private static IReadOnlyList<Signature> ReadSignatures(SafeNativeHandle message)
	{
		uint size = 0;
		// With an empty buffer, CryptMsgGetParam only writes the required byte count into size. If
		// that call fails, the result is an empty list rather than an exception.
		if (!NativeMethods.CryptMsgGetParam(message, SignerCountParam, 0u, SafeLocalMemoryHandle.CreateEmpty(), ref size))
		{
			return Array.Empty<Signature>();
		}

		uint signerCount;
		using (SafeLocalMemoryHandle countBuffer = SafeLocalMemoryHandle.AllocateBytes(size))
		{
			if (!NativeMethods.CryptMsgGetParam(message, SignerCountParam, 0u, countBuffer, ref size))
			{
				return Array.Empty<Signature>();
			}
			// The count is read as a 32-bit value from the start of the buffer.
			signerCount = (uint)Marshal.ReadInt32(countBuffer.DangerousGetHandle());
		}

		List<Signature> signatures = new List<Signature>();

		uint contentSize = 0;
		byte[] content = null;
		// The content is optional: if either call fails, content stays null and the signers are
		// still read.
		if (NativeMethods.CryptMsgGetParam(message, ContentParam, 0u, SafeLocalMemoryHandle.CreateEmpty(), ref contentSize))
		{
			using (SafeLocalMemoryHandle contentBuffer = SafeLocalMemoryHandle.AllocateBytes(contentSize))
			{
				if (NativeMethods.CryptMsgGetParam(message, ContentParam, 0u, contentBuffer, ref contentSize))
				{
					content = new byte[(int)contentSize];
					Marshal.Copy(contentBuffer.DangerousGetHandle(), content, 0, (int)contentSize);
				}
			}
		}

		// A signer whose info cannot be fetched is skipped, so the list can hold fewer entries
		// than signerCount.
		for (uint index = 0; index < signerCount; index++)
		{
			uint signerSize = 0;
			if (!NativeMethods.CryptMsgGetParam(message, SignerInfoParam, index, SafeLocalMemoryHandle.CreateEmpty(), ref signerSize))
			{
				continue;
			}
			using (SafeLocalMemoryHandle signerBuffer = SafeLocalMemoryHandle.AllocateBytes(signerSize))
			{
				if (!NativeMethods.CryptMsgGetParam(message, SignerInfoParam, index, signerBuffer, ref signerSize))
				{
					continue;
				}
				// The signer buffer is freed when this using block ends, so the constructor gets
				// it only while it is still allocated.
				signatures.Add(new SignerSignature(2, message, signerBuffer, content));
			}
		}

		return signatures.AsReadOnly();
	}
}

/// <summary>
/// Handle to a cryptographic message.
/// </summary>
internal sealed class SafeNativeHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	private static readonly SafeNativeHandle Shared;

	/// <summary>
	/// The shared handle is marked invalid at once, so releasing it never calls CryptMsgClose on
	/// its zero value.
	/// </summary>
	static SafeNativeHandle()
	{
		Shared = new SafeNativeHandle(true);
		GetShared().SetHandleAsInvalid();
	}

	public SafeNativeHandle(bool ownsHandle) : base(ownsHandle)
	{
	}

	public SafeNativeHandle() : base(true)
	{
	}

	public static SafeNativeHandle GetShared()
	{
		return Shared;
	}

	protected override bool ReleaseHandle()
	{
		return NativeMethods.CryptMsgClose(handle);
	}
}

/// <summary>
/// Handle to memory allocated with LocalAlloc.
/// </summary>
internal sealed class SafeLocalMemoryHandle : SafeHandleZeroOrMinusOneIsInvalid
{
	[DllImport("kernel32.dll", EntryPoint = "LocalFree", ExactSpelling = true)]
	[return: MarshalAs(UnmanagedType.SysInt)]
	private static extern IntPtr LocalFree([In] [MarshalAs(UnmanagedType.SysInt)] IntPtr memory);

	[DllImport("kernel32.dll", EntryPoint = "LocalAlloc", ExactSpelling = true)]
	[return: MarshalAs(UnmanagedType.SysInt)]
	private static extern IntPtr LocalAlloc([In] [MarshalAs(UnmanagedType.U2)] ushort flags, [In] [MarshalAs(UnmanagedType.SysInt)] IntPtr bytes);

	public SafeLocalMemoryHandle(bool ownsHandle) : base(ownsHandle)
	{
	}

	public SafeLocalMemoryHandle() : this(true)
	{
	}

	/// <summary>
	/// A zero handle counts as invalid, so ReleaseHandle never runs for it. Passed as the buffer,
	/// it makes CryptMsgGetParam return only the size.
	/// </summary>
	public static SafeLocalMemoryHandle CreateEmpty()
	{
		SafeLocalMemoryHandle result = new SafeLocalMemoryHandle(true);
		result.SetHandle(IntPtr.Zero);
		return result;
	}

	public static SafeLocalMemoryHandle AllocateBytes(IntPtr bytes)
	{
		SafeLocalMemoryHandle result = new SafeLocalMemoryHandle(true);
		// Flag 0 asks LocalAlloc for fixed memory that is not zeroed. On failure LocalAlloc
		// returns zero, which gives an invalid handle.
		IntPtr memory = LocalAlloc(0, bytes);
		result.SetHandle(memory);
		return result;
	}

	public static SafeLocalMemoryHandle AllocateBytes(long bytes)
	{
		return AllocateBytes(new IntPtr(bytes));
	}

	protected override bool ReleaseHandle()
	{
		// LocalFree returns zero on success, so success maps to true.
		return IntPtr.Zero == LocalFree(handle);
	}
}

/// <summary>
/// Runs the registration action selected on the command line and exits.
/// </summary>
public abstract class RegistrationRunner : RegistrationBase
{
	public abstract void Deregister();

	public abstract bool Query();

	public abstract bool Register();

	public abstract bool RegisterOrQuery();

	protected abstract void ShowRunningInstances();

	/// <summary>
	/// The switches are matched as substrings of the whole command line, so "/registerOrQuery" must
	/// be tested before "/register", which it contains. Deregister, ShowRunningInstances and a
	/// missing switch leave result true, so the process exits with 0.
	/// </summary>
	public void Run()
	{
		string commandLine = Environment.CommandLine;
		// The language is applied before any action, so that action runs under the chosen UI
		// culture.
		if (commandLine.Contains("/language"))
		{
			ApplyLanguage();
		}

		bool result = true;
		if (commandLine.Contains("/registerOrQuery"))
		{
			result = RegisterOrQuery();
		}
		else if (commandLine.Contains("/register"))
		{
			result = Register();
		}
		else if (commandLine.Contains("/deregister"))
		{
			Deregister();
		}
		else if (commandLine.Contains("/query"))
		{
			result = Query();
		}
		else if (commandLine.Contains("/showRunningInstances"))
		{
			ShowRunningInstances();
		}

		Environment.Exit(result ? 0 : 1);
	}

	private static void ApplyLanguage()
	{
		// The name must be 2 to 7 letters or underscores followed by whitespace or the end of the
		// line. For example, "/language pt_BR" becomes "pt-BR". An unknown name makes
		// GetCultureInfo throw.
		Match match = Regex.Match(Environment.CommandLine, "/language (?<language>[a-zA-Z_]{2,7})(\\s|$)");
		if (!match.Success)
		{
			return;
		}
		CultureInfo culture = CultureInfo.GetCultureInfo(match.Groups["language"].Value.Replace("_", "-"));
		Thread.CurrentThread.CurrentUICulture = culture;
		// Setting the default as well as the current thread's culture carries the language into
		// threads created later.
		CultureInfo.DefaultThreadCurrentUICulture = culture;
	}

	protected RegistrationRunner()
	{
	}
}

/// <summary>
/// Carries the result of a registration.
/// </summary>
public sealed class ResultEventArgs : EventArgs
{
	private readonly LicenseResult result;

	public LicenseResult GetResult()
	{
		return result;
	}

	public ResultEventArgs(LicenseResult result)
	{
		this.result = result;
	}
}

/// <summary>
/// Carries a registration result that may be cancelled.
/// </summary>
public sealed class CancellableEventArgs : EventArgs
{
	/// <summary>
	/// This starts false, and handlers set it to ask for the result to be cancelled.
	/// </summary>
	private bool cancelled;

	private readonly LicenseResult result;

	public bool IsCancelled()
	{
		return cancelled;
	}

	public void SetCancelled(bool value)
	{
		cancelled = value;
	}

	public LicenseResult GetResult()
	{
		return result;
	}

	public CancellableEventArgs(LicenseResult result)
	{
		this.result = result;
	}
}

/// <summary>
/// A list of names together with a flag telling whether it applies.
/// </summary>
public sealed class NameFilter
{
	/// <summary>
	/// The caller's sequence is stored as given, not copied.
	/// </summary>
	private readonly IEnumerable<string> names;

	private readonly bool enabled;

	public IEnumerable<string> GetNames()
	{
		return names;
	}

	public bool IsEnabled()
	{
		return enabled;
	}

	public NameFilter(bool enabled, IEnumerable<string> names)
	{
		this.enabled = enabled;
		this.names = names;
	}
}
