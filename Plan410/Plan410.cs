/*
 * Compares the numbers at one block of five positions in the first two history entries and, when
 * exactly three of the first entry's numbers also appear in the second, places orders on those
 * positions with those shared numbers. Class_410 registers Group_410 as its group, and the group's
 * type property picks the block.
 */
using Lottery.Fun;
using Lottery.Commonality;
using Lottery.Mode;
using Lottery.Mode.Abt;
using Lottery.Mode.Enums;
using Lottery.Mode.Interface;
using Lottery.Mode.Param;
using Lottery.Mode.Result;
using Lottery.Mode.Table.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace _410_前后五两期相同三个下_lan
{
    public class Class_410 : CreateOrder_Plan
    {
        public override PlanInfo Info => new PlanInfo("410_前后五两期相同三个下", "79339a0e-eed7-4686-8c1b-38ebadc0b6a4");


        public override PlanInit InitX(PlanIni iniParm)
        {
            return new PlanInit(true, new Group_410()) { ShowCreateMode = true};
        }

    }
    public enum QHW
    {
        前五,
        后五
    }
    public class Group_410 : CreateOrder_PlanGroup
    {

        [ConfControl(ConfName = "前五还是后五", SameValue = false)]
        public QHW type { get; set; }


        public override CreateGroupOrder CreateGroupOrder(GetPlanGroupData param, WinType winType)
        {
            IlotteryFun lotteryFun = ForLotteryType.Fun(param.LotType);
            CreateGroupOrder result = new CreateGroupOrder() { Ok = true, Msg = "获取成功" };

            List<int> positions;

            // Positions 1 to 5 are used for 前五, and 6 to 10 for anything else.
            if (type == QHW.前五)
            {
                positions = new List<int>() { 1, 2, 3, 4, 5};
            }
            else
            {
                positions = new List<int>() { 6,7,8,9,10};
            }

            // History must hold at least two entries, or indexing throws
            // ArgumentOutOfRangeException.
            List<int> latestNums = ForList.GetLoationNums(param.History[0], positions);
            List<int> previousNums = ForList.GetLoationNums(param.History[1], positions);

            // Repeats in the first entry are kept, so 3,5,7,3,9 against 3,1,7,2,8 gives 3,7,3, a
            // count of three.
            List<int> sharedNums = latestNums.Where(a => previousNums.Contains(a)).ToList();
            // Any other count, zero included, returns Ok true with no orders.
            if(sharedNums.Count == 3)
            {
                result.Orders.AddRange(ForOrder.CreateOrder(lotteryFun.DiscernBalls(positions.JoinList(",", -1, '0'), sharedNums.JoinList(",", -1, '0'))));
            }

            return result;

        }

    }
}
