/*
 * Defines the WPF Application subclass, whose constructor adds no setup beyond the base class.
 */
namespace evritra.mivenor.service.evrirex.toolbox {
    using System.Windows;

    public partial class App : Application {
        public App() {
        }
    }
}
