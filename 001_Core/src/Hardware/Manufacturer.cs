/*
 * Plain name and description holder for a hardware maker; MacComputer compares Name with "Apple
 * Inc." to decide whether fans are supported.
 */
namespace Core.Hardware
{
    public class Manufacturer
    {

        #region Properties

        public string Name { get; set; }
        public string Description { get; set; }

        #endregion

        #region Contructors

        public Manufacturer()
        {

        }

        public Manufacturer(string name, string description)
        {
            Name = name;
            Description = description;
        }
        #endregion
    }
}
