using System.Windows;
 
namespace LabelImge {
public partial class App : Application{
     
}

}
