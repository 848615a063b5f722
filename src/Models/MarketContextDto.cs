/*
 * Pairs an Id string with a Story text, both freely settable.
 */
namespace WeldeVik.Models
{
    public class MarketContextDto
    {

        public string Id { get; set; }
        public string Story { get; set; }
    }
}
