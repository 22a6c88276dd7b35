/*
 * Header and Footer, each tagged with a StringValue attribute text.
 */
namespace App.Localize
{
    public enum SentenceType
    {
        [StringValue("header")]
        Header,
        [StringValue("footer")]
        Footer
    }
}
