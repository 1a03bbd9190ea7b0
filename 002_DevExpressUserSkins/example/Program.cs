using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.UserSkins;

namespace SkinList
{
    /// <summary>
    /// Does the skin loader's part: finds the SkinInfo* properties of a user-skin class by
    /// reflection and prints each skin's name and resource prefix.
    /// </summary>
    public static class Program
    {
        public static IEnumerable<string[]> GetSkins(object userSkins)
        {
            return userSkins.GetType().GetProperties()
                .Where(p => p.Name.StartsWith("SkinInfo", StringComparison.Ordinal))
                .OrderBy(p => p.Name)
                .Select(p => (string[])p.GetValue(userSkins));
        }

        public static void Main()
        {
            foreach (string[] skin in GetSkins(new TellaNixSkin()))
            {
                Console.WriteLine("{0}\t{1}", skin[0], skin[1]);
            }
        }
    }
}
