/*
 * Lists numeric result codes, each with an explicit value. The value -1 marks an unspecified code
 * and 0 marks success. Values 1 to 7 name outcomes such as nothing done, pending or warnings.
 * Values from 128 upward name failures involving parameters, volumes, credentials, connections and
 * VSS.
 */
using Cyleno.Backup.HpSanLib;

namespace Cyleno.Backup.HpSanLib
{
	/// <summary>
	/// Every member has a fixed value, so renumbering a member changes how codes that are already
	/// stored or received are interpreted.
	/// </summary>
	public enum EHpCliqErrorCode
	{
		/// <summary>
		/// Sits below zero, outside the range of every real code, so it can stand for a code that
		/// was never set.
		/// </summary>
		CliqNotSpecified = -1,
		CliqSuccess = 0,
		CliqNothingDone = 1,
		CliqOperationPending = 2,
		CliqOperationAbandoned = 3,
		CliqNothingFound = 4,
		CliqSnapshotSet = 5,
		CliqVssSnapshotWarning = 6,
		CliqPointInTimeSnapshotCreatedWarning = 7,
		/// <summary>
		/// The numbering jumps from 7 to 128, so a value of 128 or more separates the failure codes
		/// from the lower group.
		/// </summary>
		CliqUnexpected = 128,
		CliqXmlError = 129,
		CliqParameterFormat = 130,
		CliqParameterRepeat = 131,
		CliqMissingMethod = 132,
		CliqMissingParameter = 133,
		CliqUnrecognizedCommand = 134,
		CliqUnrecognizedParameter = 135,
		CliqIncompatibleParameters = 136,
		CliqNotYetImplemented = 137,
		CliqNoMemory = 138,
		CliqVolumeNotFound = 139,
		CliqVolumeInUse = 140,
		CliqVolumeInitFailure = 141,
		CliqUnrecognizedVolume = 142,
		CliqOperationFailed = 143,
		CliqCredentialsFailed = 144,
		CliqInvalidParameter = 145,
		CliqObjectNotFound = 146,
		CliqConnectionFailure = 147,
		CliqNotEnoughSpace = 148,
		CliqNoManager = 149,
		CliqSocketError = 150,
		CliqOperationTimedOut = 151,
		CliqNoPlatformSupport = 152,
		CliqIncorrectOsVersion = 153,
		CliqUtilityNotFound = 154,
		CliqUtilityNotAllowed = 155,
		CliqUtilityIllegalParameter = 156,
		CliqUtilityFailed = 157,
		CliqNodeNotFound = 158,
		CliqIllegalUsername = 159,
		CliqIllegalPassword = 160,
		CliqFileError = 161,
		CliqMissingInitiator = 162,
		CliqInitiatorStopped = 163,
		CliqSanIqTooOld = 164,
		CliqDefaultAdmin = 165,
		CliqVssProviderNotInstalled = 166,
		CliqVssProviderNotRunning = 167,
		CliqVolumeNoSessions = 168,
		CliqVolumeMultipleSessions = 169,
		CliqNoVssCapabilities = 170,
		CliqServerUnresponsive = 171,
		CliqVssSnapshotFailed = 172,
		CliqVssLunInfoFailed = 173,
		CliqVssWriterUnavailable = 174,
		CliqVssSnapshotInProgress = 175,
		CliqWindowsServerIsBusy = 176,
		CliqUpdateVssProvider = 177,
		CliqVssOperationTimedOut = 178,
	}
}
