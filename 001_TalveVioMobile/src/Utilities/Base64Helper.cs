/*
 * Encodes a byte array as a standard Base64 string. A null array makes Convert throw.
 */
using System;

namespace TalveVio.Mobile.Utilities
{
    public static class Base64Helper
    {
        public static string ImageDataToBase64(byte[] imageData)
        {
            return Convert.ToBase64String(imageData);
        }
    }
}
