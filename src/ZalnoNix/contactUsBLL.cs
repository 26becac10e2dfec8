/*
 * An internal class with only an empty constructor and no data operations.
 */
namespace ZalnoNix
{
    class contactUsBLL
    {
        public contactUsBLL()
        {
        }
    }
}
