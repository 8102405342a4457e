-- 考拉驾考题库: 表结构和示例题目
-- web_note: 题目; kemu 1=科目一 4=科目四; licenseType 适用的证件类型; type 0=判断 1=单选 2=多选;
-- answertrue 正确选项的序号(1=A ...); chapterid 科目一章节; strtppe 科目四章节; diff_degree 难度1-5
create table web_note(ID integer primary key, kemu int, licenseType text, type int, question text,
	an1 text, an2 text, an3 text, an4 text, an5 text, an6 text, an7 text, answertrue text, explain text,
	sinaimg text, video_url text, chapterid text, strtppe text, diff_degree int, moretypes text);

-- 每种证件类型的收藏, 错题和做题记录
create table L1_favourite(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L2_favourite(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L3_favourite(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L1_incorrect(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L2_incorrect(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L3_incorrect(id text, kemu text, dtnum text, chapternum text, tppenum text);
create table L1_detail(id text, kemu text, state text);
create table L2_detail(id text, kemu text, state text);
create table L3_detail(id text, kemu text, state text);

-- 模拟考试成绩; detail 每题的答题记录, start 回看的位置
create table exam_result(id integer primary key autoincrement, licenseType text, kemu text, score text,
	usetime text, examtime text, detail text, start text);

-- 示例题目: 1-100 科目一和 101-150 科目四 通用; 151-180 货车(A2B2); 181-225 客车(A1A3B1)
with recursive n(i) as (select 1 union all select i + 1 from n where i < 225),
q(i, kemu, lt) as (select i,
	case when i <= 100 or (i > 150 and i <= 170) or (i > 180 and i <= 210) then 1 else 4 end,
	case when i <= 150 then 'A1A3B1,A2B2,C1C2C3' when i <= 180 then 'A2B2' else 'A1A3B1' end from n)
insert into web_note select i, kemu, lt, i % 3,
	case i % 3
		when 0 then '第' || i || '题 驾驶机动车在道路上遇到' || case i % 4 when 0 then '雨天' when 1 then '雾天' when 2 then '夜间' else '冰雪路面' end || case when i % 2 = 0 then '时应当降低车速。' else '时可以加速通过。' end
		when 1 then '第' || i || '题 在' || case i % 4 when 0 then '城市道路' when 1 then '高速公路' when 2 then '山区道路' else '乡村道路' end || '上行驶，以下哪种做法是正确的？'
		else '第' || i || '题 遇到' || case i % 4 when 0 then '学校区域' when 1 then '交通事故' when 2 then '施工路段' else '急弯路段' end || '时，以下哪些做法是正确的？' end,
	case when i % 3 = 0 then '' else '减速慢行' end,
	case when i % 3 = 0 then '' else '鸣喇叭示意' end,
	case when i % 3 = 0 then '' else '注意观察' end,
	case when i % 3 = 0 then '' else '加速通过' end,
	'', '', '',
	case i % 3 when 0 then case when i % 2 = 0 then '1' else '2' end when 1 then '1' else '13' end,
	case when i % 2 = 0 then '遇到这种情况要减速慢行，注意观察，确保安全。' else '' end,
	case when i % 7 = 0 then 'sign.jpg' else '' end,
	'',
	case when kemu = 1 then cast(i % 4 + 1 as text) else '' end,
	case when kemu = 4 then '0' || (i % 7 + 1) else '' end,
	i % 5 + 1,
	case when i % 7 = 0 then '图片,标志' when i % 3 = 2 then '文字,多选' else '文字' end
from q;
