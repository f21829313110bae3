/*
 * Runs plan 410 as the host does and checks its orders on PK10 draws. When the two newest draws
 * share three numbers in the chosen five positions, each of those positions gets an order for
 * those numbers. With only two shared numbers the call still succeeds but gives no orders.
 */
using System.Collections.Generic;
using System.Linq;
using Lottery.Mode.Enums;
using Lottery.Mode.Param;
using Lottery.Mode.Result;
using _410_前后五两期相同三个下_lan;
using Xunit;

public class Plan410Tests
{
    private const string Newest = "01,02,03,04,05,06,07,08,09,10";
    private const string Previous = "03,01,02,09,10,04,05,06,07,08";

    // Joins the plan as the host does: InitX's group, its setting, then CreateGroupOrder.
    private static CreateGroupOrder Run(QHW setting, params string[] history)
    {
        Group_410 group = (Group_410)new Class_410().InitX(new PlanIni()).Group;
        group.type = setting;
        GetPlanGroupData data = new GetPlanGroupData { LotType = LotteryType.PK10, History = history.ToList() };
        return group.CreateGroupOrder(data, WinType.None);
    }

    [Theory]
    [InlineData(QHW.前五, new[] { 1, 2, 3, 4, 5 }, new[] { 1, 2, 3 })]
    [InlineData(QHW.后五, new[] { 6, 7, 8, 9, 10 }, new[] { 6, 7, 8 })]
    public void ThreeSharedNumbersAreBetAtEachOfTheFivePositions(QHW setting, int[] positions, int[] numbers)
    {
        // The front five of Newest and Previous share 1, 2, 3 and the back five share 6, 7, 8; the
        // third draw is an older one.
        CreateGroupOrder result = Run(setting, Newest, Previous, "05,04,03,02,01,10,09,08,07,06");

        Assert.True(result.Ok);
        Assert.Equal("获取成功", result.Msg);
        Assert.Equal(positions, result.Orders.Select(a => a.Position));
        Assert.All(result.Orders, a => Assert.Equal(numbers, a.Numbers));
    }

    [Fact]
    public void TwoSharedNumbersGiveNoOrders()
    {
        // Front five 1 to 5 against 1, 2, 6, 7, 8 share only 1 and 2.
        CreateGroupOrder result = Run(QHW.前五, Newest, "01,02,06,07,08,03,04,05,09,10");

        Assert.True(result.Ok);
        Assert.Equal("获取成功", result.Msg);
        Assert.Empty(result.Orders);
    }
}
