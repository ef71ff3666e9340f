/*
 * Holds a hardware model name and splits names such as "MacBookPro5,2" into a text part and a
 * numeric part. Those parts drive the model checks and the fan resource lookup.
 */
using System;

namespace Core.Hardware
{
    public class Model
    {

        #region Properties

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        #endregion

        #region Constructors

        public Model()
        {

        }

        public Model(int id, string name, string description)
        {
            ID = id;
            Name = name;
            Description = description;
        }

        #endregion

        /// <summary>
        /// Drops commas and cuts at the first digit, so "MacBookPro5,2" becomes "MacBookPro"; a
        /// name without digits is returned whole.
        /// </summary>
        public string GetNameWitdOutVesion()
        {
            string nameWitdOutVersion = Name.Replace(",","");

            for (int i = 0; i < nameWitdOutVersion.Length; i++)
            {
                if (Char.IsNumber(nameWitdOutVersion[i]))
                {
                    nameWitdOutVersion = nameWitdOutVersion.Substring(0, i);
                    break;
                }
            }

            return nameWitdOutVersion;

        }

        /// <summary>
        /// Joins every digit in the name, not just the first run, so "MacBookPro5,2" gives 52; a
        /// name with no digits makes int.Parse throw.
        /// </summary>
        public int GetVersionWitdOutName()
        {
            string nameWitdOutVersion = Name.Replace(",","");
            string version = "";

            for (int i = 0; i < nameWitdOutVersion.Length; i++)
            {
                if (Char.IsNumber(nameWitdOutVersion[i]))
                {
                    version += nameWitdOutVersion.Substring(i,1);
                }
            }

            return int.Parse(version);
        }
    }
}
