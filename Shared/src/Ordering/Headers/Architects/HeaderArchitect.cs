using System.Collections.Generic;
using Shared.Dashboard;
using Shared.Ordering.Auxiliary;

namespace Shared.Ordering.Headers.Architects
{
  /// <summary>
  /// Collects the choices made while a header is being created (groups, customers, types and the
  /// parameters that come with them) and which creation steps are done.
  /// </summary>
  public class HeaderArchitect
  {
    public bool GroupPromptCompleted { get; set; }
    public bool CustomerPromptCompleted { get; set; }
    public bool TypePromptCompleted { get; set; }
    public bool OrderSelectCompleted { get; set; }
    public bool ParametersCompleted { get; set; }

    public List<Group> Groups { get; set; } = new List<Group>();
    public List<Customer> Customers { get; set; } = new List<Customer>();
    public List<Type> Types { get; set; } = new List<Type>();

    public List<Parameter> Parameters { get; set; } = new List<Parameter>();
    public List<Total> Totals { get; set; } = new List<Total>();
    public List<Startup> Startups { get; set; } = new List<Startup>();
    public List<Shortcut> Shortcuts { get; set; } = new List<Shortcut>();
    public List<DashboardItem> DashboardItems { get; set; } = new List<DashboardItem>();

    public bool Temporary { get; set; }
  }
}
