// Replacement for NPinyin: the pinyin (lower case, as the city search compares it) of the characters of the
// shipped city list (Resources/location.json); any other character stands for itself.
using System.Collections.Generic;
using System.Linq;

namespace NPinyin
{
	public static class Pinyin
	{
		const string Table = "上shang 东dong 中zhong 乌wu 九jiu 京jing 佛fo 保bao 兰lan 兴xing 包bao 北bei 华hua 南nan 博bo 原yuan 厦xia 口kou 台tai 合he 吉ji 呼hu 和he 哈ha 唐tang 嘉jia 圳zhen 坊fang 埠bu 多duo 大da 天tian 太tai 头tou 宁ning 安an 定ding 宜yi 宝bao 家jia 封feng 尔er 山shan 岛dao 川chuan 州zhou 常chang 广guang 庄zhuang 庆qing 廊lang 开kai 徐xu 德de 惠hui 成cheng 扬yang 抚fu 拉la 斯si 无wu 昆kun 昌chang 明ming 春chun 木mu 杭hang 林lin 柳liu 桂gui 武wu 汉han 汕shan 江jiang 沈shen 沙sha 沧cang 泉quan 波bo 洛luo 津jin 济ji 浩hao 海hai 淄zi 深shen 温wen 滨bin 潍wei 烟yan 特te 珠zhu 皇huang 石shi 福fu 秦qin 绵mian 肥fei 苏su 莞guan 萨sa 蚌beng 西xi 贵gui 连lian 通tong 邯han 郑zheng 郸dan 都du 鄂e 重chong 金jin 银yin 锡xi 镇zhen 长chang 门men 阳yang 青qing 鞍an 顺shun 鲁lu 鸡ji 齐qi";

		static readonly Dictionary<char, string> table = Table.Split(' ').ToDictionary(e => e[0], e => e.Substring(1));

		public static string GetPinyin(char ch)
		{
			string py;
			return table.TryGetValue(ch, out py) ? py : ch.ToString();
		}

		// Each character's pinyin, the syllables separated by spaces.
		public static string GetPinyin(string str)
		{
			return string.Join(" ", str.Select(GetPinyin).ToArray());
		}
	}
}
