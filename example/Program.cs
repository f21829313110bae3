// Does the lottery program's part to start plan 410: takes the plan, sets its group's setting,
// and asks it for the orders of the given draws.
using System;
using System.Linq;
using System.Reflection;
using Lottery.Commonality;
using Lottery.Mode;
using Lottery.Mode.Abt;
using Lottery.Mode.Enums;
using Lottery.Mode.Param;
using Lottery.Mode.Result;
using _410_前后五两期相同三个下_lan;

CreateOrder_Plan plan = new Class_410();
Console.WriteLine($"{plan.Info.Name} {plan.Info.Id}");
CreateOrder_PlanGroup group = plan.InitX(new PlanIni()).Group;

// The first group property marked with ConfControlAttribute is the setting; First throws if there
// is none, and its type must be an enum for Enum.GetNames.
PropertyInfo setting = group.GetType().GetProperties().First(a => a.GetCustomAttribute<ConfControlAttribute>() != null);
string[] names = Enum.GetNames(setting.PropertyType);
// The name check is case-sensitive like Enum.Parse below, so a name that passes cannot make Parse
// throw.
if (args.Length < 3 || !names.Contains(args[0]))
{
    Console.Error.WriteLine($"usage: example {string.Join("|", names)} <newest draw> <previous draw> [older draws...]");
    return 1;
}
setting.SetValue(group, Enum.Parse(setting.PropertyType, args[0]));
Console.WriteLine($"{setting.GetCustomAttribute<ConfControlAttribute>().ConfName}: {args[0]}");

// Everything after the setting name becomes History, newest draw first, as the usage text orders
// them.
GetPlanGroupData data = new GetPlanGroupData { LotType = LotteryType.PK10, History = args.Skip(1).ToList() };
CreateGroupOrder result = group.CreateGroupOrder(data, WinType.None);
Console.WriteLine($"Ok: {result.Ok}, Msg: {result.Msg}");
foreach (var order in result.Orders)
{
    // Each number is zero-padded to two digits, so 3 prints as 03.
    Console.WriteLine($"position {order.Position}: {order.Numbers.JoinList(",", 2, '0')}");
}
return 0;
