/*
 * Contract to write bytes as a named file in a folder, returning a string, and to delete a folder.
 */
using QuasaLio.Helpers;
using System;
using Xamarin.Forms;

namespace QuasaLio.BusinessLayer.Helpers
{
    public interface IFileUtility
    {
        string SaveFile(String folderName, String fileName, byte[] fileStream);
        void DeleteDirectory(String folderName);
    }
}
