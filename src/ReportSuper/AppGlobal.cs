/*
 * Exposes Common.AppGlobal in the ReportSuper namespace through an empty subclass.
 */
namespace ReportSuper
{
    public class AppGlobal : Common.AppGlobal { }
}
