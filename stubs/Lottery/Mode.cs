// Stand-in for the lottery program's plan SDK (Lottery.Mode.*): only the members that plan 410
// and the example host call. The real SDK comes with the lottery program, which loads the plans.
using System;
using System.Collections.Generic;
using Lottery.Mode.Enums;
using Lottery.Mode.Param;
using Lottery.Mode.Table.User;

namespace Lottery.Mode
{
    public class PlanInfo
    {
        public PlanInfo(string name, string id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public string Id { get; }
    }

    /// <summary>
    /// What a plan hands the host when it starts: its order group.
    /// </summary>
    public class PlanInit
    {
        public PlanInit(bool isGroup, Abt.CreateOrder_PlanGroup group)
        {
            IsGroup = isGroup;
            Group = group;
        }

        public bool IsGroup { get; }

        public Abt.CreateOrder_PlanGroup Group { get; }

        public bool ShowCreateMode { get; set; }
    }

    /// <summary>
    /// Marks a group's property as a setting that the host shows under ConfName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfControlAttribute : Attribute
    {
        public string ConfName { get; set; }

        public bool SameValue { get; set; }
    }
}

namespace Lottery.Mode.Abt
{
    public abstract class CreateOrder_Plan
    {
        public abstract PlanInfo Info { get; }

        public abstract PlanInit InitX(PlanIni iniParm);
    }

    public abstract class CreateOrder_PlanGroup
    {
        public abstract Result.CreateGroupOrder CreateGroupOrder(GetPlanGroupData param, WinType winType);
    }
}

namespace Lottery.Mode.Param
{
    public class PlanIni
    {
    }

    public class GetPlanGroupData
    {
        public LotteryType LotType { get; set; }

        /// <summary>
        /// The draws, newest first, each its numbers in position order: "01,05,...".
        /// </summary>
        public List<string> History { get; set; } = new List<string>();
    }
}

namespace Lottery.Mode.Enums
{
    public enum WinType
    {
        None
    }

    public enum LotteryType
    {
        PK10
    }
}

namespace Lottery.Mode.Result
{
    public class CreateGroupOrder
    {
        public bool Ok { get; set; }

        public string Msg { get; set; }

        public List<Order> Orders { get; } = new List<Order>();
    }
}

namespace Lottery.Mode.Table.User
{
    /// <summary>
    /// One bet: the numbers bet at one position.
    /// </summary>
    public class Order
    {
        public int Position { get; set; }

        public List<int> Numbers { get; set; }
    }
}

namespace Lottery.Mode.Interface
{
    public interface IlotteryFun
    {
        /// <summary>
        /// Parses a comma list of positions and one of numbers into the numbers bet at each
        /// position.
        /// </summary>
        Dictionary<int, List<int>> DiscernBalls(string positions, string numbers);
    }
}
