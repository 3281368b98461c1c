using System.Windows;

namespace ExInspectionSurveyApp.Forms
{
    public partial class ItemInspectionEdit : Window
    {
    }
}
