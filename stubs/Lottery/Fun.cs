// Stand-in for the lottery program's plan SDK (Lottery.Fun, Lottery.Commonality): only the
// members that plan 410 and the example host call.
using System;
using System.Collections.Generic;
using System.Linq;
using Lottery.Mode.Enums;
using Lottery.Mode.Interface;
using Lottery.Mode.Table.User;

namespace Lottery.Fun
{
    public static class ForLotteryType
    {
        public static IlotteryFun Fun(LotteryType lotType)
        {
            switch (lotType)
            {
                case LotteryType.PK10:
                    return new PositionLottery(10, 1, 10);
            }
            throw new NotSupportedException(lotType.ToString());
        }
    }

    /// <summary>
    /// A lottery that draws one number from min to max at each of its positions.
    /// </summary>
    internal class PositionLottery : IlotteryFun
    {
        private readonly int positionCount;
        private readonly int min;
        private readonly int max;

        public PositionLottery(int positionCount, int min, int max)
        {
            this.positionCount = positionCount;
            this.min = min;
            this.max = max;
        }

        public Dictionary<int, List<int>> DiscernBalls(string positions, string numbers)
        {
            List<int> balls = Parse(numbers, min, max);
            return Parse(positions, 1, positionCount).ToDictionary(a => a, a => balls);
        }

        private static List<int> Parse(string list, int first, int last)
        {
            List<int> items = list.Split(',').Select(int.Parse).ToList();
            if (items.Any(a => a < first || a > last))
            {
                throw new ArgumentOutOfRangeException(nameof(list), list, $"each item must be from {first} to {last}");
            }
            return items;
        }
    }

    public static class ForOrder
    {
        public static List<Order> CreateOrder(Dictionary<int, List<int>> balls)
        {
            return balls.Select(a => new Order { Position = a.Key, Numbers = a.Value.ToList() }).ToList();
        }
    }
}

namespace Lottery.Commonality
{
    public static class ForList
    {
        /// <summary>
        /// The numbers of one draw at the given positions, counted from 1.
        /// </summary>
        public static List<int> GetLoationNums(string draw, List<int> positions)
        {
            string[] balls = draw.Split(',');
            return positions.Select(a => int.Parse(balls[a - 1])).ToList();
        }

        /// <summary>
        /// Joins the items, each padded on the left with pad to width characters; a width of -1
        /// is that of the widest item.
        /// </summary>
        public static string JoinList(this List<int> list, string separator, int width, char pad)
        {
            List<string> items = list.Select(a => a.ToString()).ToList();
            if (width == -1)
            {
                width = items.Select(a => a.Length).DefaultIfEmpty(0).Max();
            }
            return string.Join(separator, items.Select(a => a.PadLeft(width, pad)));
        }
    }
}
