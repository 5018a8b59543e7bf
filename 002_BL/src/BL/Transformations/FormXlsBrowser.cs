using System;
using System.Windows.Forms;

namespace BL.Transformations
{
    /// <summary>
    /// The window that draws an Excel sheet into a picture file for ExcelToPicture and closes.
    /// The drawing is not written yet.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FormXlsBrowser : Form
    {
        public FormXlsBrowser(DTO.Transformation transformation, string xlsSource, string destinationFilename)
        {
            throw new NotImplementedException("Drawing an Excel sheet (ExcelToPicture) is not written yet.");
        }
    }
}
