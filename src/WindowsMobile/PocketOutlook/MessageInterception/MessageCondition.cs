using System;

namespace InTheHand.WindowsMobile.PocketOutlook.MessageInterception
{
	/// <summary>
	/// The condition an incoming message must meet for a <see cref="MessageInterceptor"/> to raise its event.
	/// </summary>
	public class MessageCondition
	{
		private MessageProperty property;
		private MessagePropertyComparisonType comparisonType;
		private string comparisonValue;
		private bool caseSensitive;

		/// <summary>
		/// Initializes a condition on a property of the message.
		/// </summary>
		public MessageCondition(MessageProperty property, MessagePropertyComparisonType comparisonType, string comparisonValue, bool caseSensitive)
		{
			this.property = property;
			this.comparisonType = comparisonType;
			this.comparisonValue = comparisonValue;
			this.caseSensitive = caseSensitive;
		}

		/// <summary>
		/// The property of the message that is compared.
		/// </summary>
		public MessageProperty Property
		{
			get { return property; }
		}

		/// <summary>
		/// How the property is compared with the value.
		/// </summary>
		public MessagePropertyComparisonType ComparisonType
		{
			get { return comparisonType; }
		}

		/// <summary>
		/// The value the property is compared with.
		/// </summary>
		public string ComparisonValue
		{
			get { return comparisonValue; }
		}

		/// <summary>
		/// Whether the comparison is case sensitive.
		/// </summary>
		public bool CaseSensitive
		{
			get { return caseSensitive; }
		}

		internal bool Matches(SmsMessage message)
		{
			string value = property == MessageProperty.Body ? message.Body : (message.From == null ? null : message.From.Address);
			if (value == null)
			{
				value = string.Empty;
			}
			StringComparison comparison = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			switch (comparisonType)
			{
				case MessagePropertyComparisonType.Equal:
					return string.Equals(value, comparisonValue, comparison);
				case MessagePropertyComparisonType.NotEqual:
					return !string.Equals(value, comparisonValue, comparison);
				case MessagePropertyComparisonType.Contains:
					return value.IndexOf(comparisonValue, comparison) >= 0;
				case MessagePropertyComparisonType.StartsWith:
					return value.StartsWith(comparisonValue, comparison);
				default:
					return value.EndsWith(comparisonValue, comparison);
			}
		}
	}
}
