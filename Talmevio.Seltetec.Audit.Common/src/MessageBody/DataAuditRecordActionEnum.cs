namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
	/// <summary>
	/// This enumerated type represents enum codes related to audit log messages
	/// </summary>
	public enum DataAuditRecordActionEnum
	{
		/// <summary>
		/// Indicates that the record has been created within the database.
		/// </summary>
		Create	= 1,
		/// <summary>
		/// Indicates that the record has been deleted within the database.
		/// </summary>
		Delete	= 3,
		/// <summary>
		/// Indicates that the record has been updated within the database.
		/// </summary>
		Update	= 2,
		/// <summary>
		/// Indicates that the record is a transaction event. The event is not
		/// to be shown. It is simply used to idnetify when database 
		/// modification tables are updated.
		/// </summary>
		TransactionEvent = 4
	}

	/// <summary>
	/// This enumerated type represents the types of security events.
	/// </summary>
	public enum SecurityEventTypeEnum
	{
		/// <summary>
		/// Indicates the event is a general log security event.
		/// </summary>
		General = 0,
		/// <summary>
		/// Indicates that a user has successfully logged in.
		/// </summary>
		LogInSuccess = 1,
		/// <summary>
		/// Indicates that a log on attempt has failed.
		/// </summary>
		LogInFailure = 2,
		/// <summary>
		/// Indicates that a user has logged out.
		/// </summary>
		LogOff = 3,
		/// <summary>
		/// Indicates that a group has been created.
		/// </summary>
		GroupCreated = 4,
		/// <summary>
		/// Indicates that a group has been removed.
		/// </summary>
		GroupDeleted = 5,
		/// <summary>
		/// Indicates that a user has been created.
		/// </summary>
		UserCreated = 6,
		/// <summary>
		/// Indicates that a user has been removed.
		/// </summary>
		UserDeleted = 7,
		/// <summary>
		/// Indicates that a user has been updated.
		/// </summary>
		UserUpdated = 8,
		/// <summary>
		/// Indicates that a privilege has been created.
		/// </summary>
		PrivilegeCreated = 9,
		/// <summary>
		/// Indicates that a privilege has been removed.
		/// </summary>
		PrivilegeDeleted = 10,
		/// <summary>
		/// Indicates that a securable resource has been created.
		/// </summary>
		SecurableResourceCreated = 11,
		/// <summary>
		/// Indicates that a securable resource has been removed.
		/// </summary>
		SecurableResourceDeleted = 12,
		/// <summary>
		/// Indicates that a user's password has been reset.
		/// </summary>
		PasswordReset = 13,
        /// <summary>
        /// Indicates that the appUser table has been flushed.
        /// </summary>
        FlushAppUsers = 14,
        /// <summary>
        /// Indicates that an AppUser was added to the business database
        /// </summary>
        AppUserCreated = 15,
        /// <summary>
        /// Indicates that an AppUser was deleted from the business database
        /// </summary>
        AppUserDeleted = 16,
        /// <summary>
        /// Indicates that a new access entry was created for an existing user
        /// </summary>
        AccessEntryCreated = 17,
		/// <summary>
		/// Indicates that an access entry of an existing user was deleted
		/// </summary>
		AccessEntryDeleted = 18,
		/// <summary>
		/// Indicates that a new member was added to a group
		/// </summary>
		GroupMemberAdded = 19,
		/// <summary>
		/// Indicates that a member was removed to a group
		/// </summary>
		GroupMemberDeleted = 20
    }

	/// <summary>
	/// Represents the visibility modes for trace messages.
	/// </summary>
	public enum TraceVisibilityEnum
	{
		/// <summary>Indicates that the event is intended for internal consumption.</summary>
		Internal = 0,

		/// <summary>Indicates that the event is intended for consumption by the client application.</summary>
		External = 1,

		/// <summary>Indicates a low-importance event, recorded only in verbose mode.</summary>
		Low = 2,

		/// <summary>Indicates that the event records a warning.</summary>
		Warning = 3
	}

	/// <summary>
	/// Controls whether or not the MessageRecorder records requests or responses.
	/// </summary>
	public enum MessageRecorderTypeEnum
	{
		/// <summary>
		/// Indicates that the audited event is an intercepted web service request.
		/// </summary>
		SeltetecRequest = 0,
		/// <summary>
		/// Indicates that the audited event is an intercepted web service response.
		/// </summary>
		SeltetecReponse = 1

	}
}
