/*
 * Holds a barcode as two strings, its data and its type, which are set through the constructor or
 * the properties.
 */
using System;

namespace BrimeRia
{
    public class Barcode
    {
        String data;
        public String Data { get { return data; } set { data = value; } }

        String type;
        public String Type { get { return type; } set { type = value; } }


        public Barcode()
        {
        }

        public Barcode(String aData, String aType)
        {
            data = aData;
            type = aType;
        }
    }
}
