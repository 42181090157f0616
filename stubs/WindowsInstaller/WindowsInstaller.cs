// Stand-in for the Windows Installer COM types (WindowsInstaller.Installer, Database, View, Record) that
// MsiHelper names; Windows Installer itself is not here, so on Linux Type.GetTypeFromProgID throws first.
namespace WindowsInstaller
{
    public interface Installer
    {
        Database OpenDatabase(string datasePath, object openMode);
    }

    public interface Database
    {
        View OpenView(string sql);
    }

    public interface View
    {
        void Execute(Record parameters);
        Record Fetch();
        void Close();
    }

    public interface Record
    {
        object this[int field] { get; }
    }
}
