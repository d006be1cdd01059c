namespace Alsaren.Infrastructure
{
    /// <summary>
    /// Define gender of a idcard
    /// </summary>
    public enum IDGenderType
    {
        /// <summary>
        /// man
        /// </summary>
        Male,

        /// <summary>
        /// woman
        /// </summary>
        Female,
    }

    public interface IIdCardListener
    {
        /// <summary>
        /// Called with the data read from a card.
        /// </summary>
        void SetCardInfo(CardInfo cardInfo);
    }
}
