/*
 * Drives one scrollable exam-question page. It reads a question row from one of two data tables,
 * chosen by kemu. It then lays out, from top to bottom, the stem, an optional picture, an optional
 * video quad, up to seven option buttons, a submit button, the explanation block and an optional
 * native ad, lowering the currentDown cursor as it goes and sizing the scroll area from the
 * result. Taps flow through onClickAn, where single-choice and true/false questions finish on one
 * tap and multi-choice taps toggle selectList, and through onClickSubmit. Both colour the options,
 * build a SaveState for a wrong answer and broadcast onCorrect or onIncorrect. setInfo should be
 * called before loading, since type, kemu and panelDownHeight otherwise keep their defaults;
 * onNight swaps every colour and sprite suffix between the day and night sets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

public class Exam : MonoBehaviour
{
  /// <summary>
  /// Pressed or selected background colour of an option. onNight replaces these five colour fields,
  /// and many checks compare a live colour with them, so painted colours and these fields must
  /// change together.
  /// </summary>
  public Color buttonDownColor;
  public Color buttonUpColor;
  public Color rightColor;
  public Color wrongColor;
  public Color noneColor;
  /// <summary>
  /// Quad that shows the video texture; loadVideo places it and onMiddle assigns its material.
  /// </summary>
  public GameObject fakeVideo;
  /// <summary>
  /// Source of native ad blocks; when it is null, the ad object is hidden and both ad ids are set
  /// to -1.
  /// </summary>
  public NativeAdExam nativeAdExam;
  public GameObject native;
  /// <summary>
  /// Index of the ad block currently shown, or -1 when there is none; it is passed back on show and
  /// click.
  /// </summary>
  public int nativeIndex;
  public GameObject pic;
  public GameObject pageView;
  //题干
  public GameObject question;
  //解析
  public GameObject explain;
  //题型标题
  public GameObject typeText;
  //提交按钮
  public GameObject submit;
  public GameObject contentDown;
  /// <summary>
  /// Option buttons in A to G order. loadData indexes up to an[6], and answers are matched by each
  /// button's GameObject name against the letters "A" to "G", so the buttons must carry those
  /// names.
  /// </summary>
  public GameObject[] an;
  //星星数组
  public GameObject[] star;
  public Material videoMaterial;
  /// <summary>
  /// Prefab instantiated by onPicClick to show the picture enlarged.
  /// </summary>
  public GameObject touchScaleInstantiate;
  //选项列表
  private List<String> answerList = new List<String>();
  //选中列表
  private List<String> selectList = new List<String>();
  // 题型
  private QuestionType qt;
  //屏幕点击点
  private Vector2 touchPoint;
  //是否已经回答
  private bool isFinish = false;
  //当前y位置
  private int isCheckScroll = -1;
  //行间距
  private float space = 0.12f;
  //选项间距
  private float spaceAnTile = 0.22f;
  //当前题干最高点;
  private float contentTop;
  //当前最低点
  private float currentDown;
  //当前解析的高度
  private float contentExplainHeight = 0;
  //题目native高度
  private float contentNativeHeight = 0;
  //有无提交情况下解析位置
  private float explainPosY_haveSubmit = 0;
  //无提交情况下解析位置
  private float explainPosY_noSubmit = 0;
  //当前科目
  private int kemu = 1;
  //类型
  private int type = 1;
  //最大题数
  private int maxTopic;
  //真实题库索引
  private int realNum;
  //夜间模式检测
  private string nightStr = string.Empty;
  //图片名字
  private string picName = string.Empty;
  //视频名字
  private string videoName = string.Empty;
  //内容的距离底部的距离
  private float panelDownHeight;
  //图片状态
  private int picState = 0;
  //native标识
  public int nativeFlag;

  /// <summary>
  /// Empty; setup happens through setInfo and loadData.
  /// </summary>
  void Start()
  {
  }

  /// <summary>
  /// Handlers are subscribed only while the component is enabled; OnDisable removes the same two.
  /// </summary>
  void OnEnable()
  {
    Messenger.AddListener<GameObject, GameObject>("setMiddle", onMiddle);
    Messenger.AddListener<bool>("onScalePic", onScalePic);
  }

  void OnDisable()
  {
    Messenger.RemoveListener<GameObject, GameObject>("setMiddle", onMiddle);
    Messenger.RemoveListener<bool>("onScalePic", onScalePic);
  }

  /// <summary>
  /// obs[0] is type, obs[1] kemu, obs[2] maxTopic and the optional obs[3] panelDownHeight. Each
  /// cast unboxes, so an element boxed as any other type, such as a double instead of a float,
  /// throws InvalidCastException.
  /// </summary>
  private void setInfo(System.Object[] obs)
  {
    type = (int)obs[0];
    kemu = (int)obs[1];
    maxTopic = (int)obs[2];
    if (obs.Length >= 4)
    {
      panelDownHeight = (float)obs[3];
    }
  }

  /// <summary>
  /// Resets option visuals only when the previous question was answered or had selections, then
  /// scrolls to the top and recomputes the visible length from the current stem top.
  /// </summary>
  private void init(bool isReflesh)
  {
    if (isFinish || selectList.Count > 0)
    {
      isFinish = false;
      // Each option gets the unpressed background, the empty circle at sorting order 12 and
      // neutral text, which undoes any marks set by setDirty, onClickAn or onClickSubmit.
      for (int i = 0; i <= an.Length - 1; i++)
      {
        an[i].transform.GetComponent<tk2dSlicedSprite>().color = buttonUpColor;
        an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_circle" + nightStr);
        an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 12;
        an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = noneColor;
      }
      explain.SetActive(false);
      submit.SetActive(false);
    }
    // The scroll is reset before measuring so that positions are read with the content at its top.
    GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0f);
    //存储当前问题条目的最高点
    contentTop = question.transform.localPosition.y;
    // A point 4.8 units below the origin, scaled by the adaptation factor, is turned into
    // content-local space. For example, contentTop 4, converted y -4 and panelDownHeight 1 give a
    // visible length of 7.
    Vector3 vv = new Vector3(0, -4.8f * UIadaptation.getXY().y, 0);
    vv = GetComponent<tk2dUIScrollableArea>().contentContainer.transform.InverseTransformPoint(vv);
    GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = contentTop - vv.y - panelDownHeight;
  }
  //重新设置文本值,在答错或者要求回顾的情况下强制执行
  private void setActive()
  {
    //如果是回顾或者答题完成
    if (type == 3 || type == 11)
    {
      // Review types 3 and 11 open the explanation, lock the options and mark every correct
      // option; other types are left unchanged here.
      explain.SetActive(true);
      isFinish = true;
       for (int i = 1; i <= an.Length; ++i)
       {
         if (answerList.Contains(an[i - 1].name))
         {
           an[i - 1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_right" + nightStr);
           an[i - 1].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
           an[i - 1].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = rightColor;
         }
       }
    }
  }

  /// <summary>
  /// Repaints a previously answered question from a saved state. A null state leaves the page open
  /// for answering.
  /// </summary>
  private void setDirty(SaveState ss)
  {
    if (ss == null)
    {
      return;
    }

    isFinish = true;

    submit.SetActive(false);

    // Submit is hidden before this call because onReSetScrollArea reads submit.activeSelf, so a
    // multi-choice page takes the no-submit explanation position and the 0.85 shortening.
    onReSetScrollArea();
    if (ss.Correct)
    {
      // When the saved answer was correct, every correct option is shown right and pressed.
      for (int i = 0; i <= an.Length - 1; i++)
      {
        if (answerList.Contains(an[i].name))
        {
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_right"+nightStr);
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = rightColor;
          an[i].transform.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
        }
      }
    }
    else
    {
      for (int i = 0; i <= an.Length - 1; i++)
      {
        // Each saved entry is text of the form "Answer|Select". Options with no entry keep the
        // neutral look set by init.
        string value = ss.getState(an[i].name);
        if (value == null)
        {
          continue;
        }

        // For example, "Worng|Yes" gives a wrong icon and a pressed background. Enum.Parse throws
        // if either part is not a member name of its enum.
        string[] states = value.Split('|');

        if ((SaveState.Answer)Enum.Parse(typeof(SaveState.Answer), states[0]) == SaveState.Answer.Right)
        {
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_right" + nightStr);
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = rightColor;
        }
        else
        {
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_wrong" + nightStr);
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = wrongColor;
        }

        if ((SaveState.Select)Enum.Parse(typeof(SaveState.Select), states[1]) == SaveState.Select.Yes)
        {
          an[i].transform.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
        }
      }
    }
  }

  /// <summary>
  /// obs[0] is the 1-based question number and obs[1] a SaveState; the as-cast gives null for
  /// anything else, which setDirty ignores.
  /// </summary>
  private void loadDataObject(System.Object[] obs)
  {
    int num = (int)obs[0];
    SaveState ss = obs[1] as SaveState;
    loadData(num);
    // Type 3 skips the replay because setActive has already marked the answers for review.
    if (type != 3)
    {
      setDirty(ss);
    }
  }

  // 根据题库索引加载数据
  private void loadData(int num)
  {
    //初始化加载
    init(true);
    // num is 1-based. kemu 1 reads DT1 and any other value reads DT4. An out-of-range number
    // returns after init, so the texts of the previous question stay in place.
    if (kemu == 1) 
    {
      if (num <= 0 || num > Exchange.DT1.Rows.Count)
      {
        return;
      }
    }
    else
    {
      if (num <= 0 || num > Exchange.DT4.Rows.Count)
      {
        return;
      }
    }
    // The row index is zero-based, while realNum keeps the 1-based number that is stored in each
    // SaveState.
    int n = num - 1;
    this.realNum = num;
    System.Data.DataRow dr;
    if (kemu == 1)
    {
      dr = Exchange.DT1.Rows[n];
    }
    else
    {
      dr = Exchange.DT4.Rows[n];
    }
    //设置题干
    qt = (QuestionType)((int)(dr["type"]));
    // picName and videoName, when empty, make loadPic and loadVideo reserve no space.
    picName = dr["sinaimg"].ToString();
    string questionText = dr["question"].ToString();
    string answers = dr["answertrue"].ToString();
    videoName = dr["video_url"].ToString();
    answerList.Clear();
    selectList.Clear();
    // The text is wrapped before measuring, so the estimated height covers every wrapped line.
    questionText = MyTool.getWrapByRegexTK2D(questionText);
    question.GetComponent<tk2dTextMesh>().text = questionText;
    float questionHeight = question.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(questionText).size.y;

    // Worked example: contentTop 3 and a stem height of 0.5 give 3 - 0.5 - 0.12 = 2.38. A picture
    // 2 units tall then moves the cursor to 0.26.
    currentDown = contentTop - questionHeight - space;
    //记录当前题干的底部
    float picHeight = loadPic(currentDown);
    if (picHeight != 0)
    {
      currentDown = currentDown - picHeight - space;
    }

    //加载视频
    float videoHeight = loadVideo(currentDown);
    if (videoHeight != 0)
    {
      currentDown = currentDown - videoHeight - space;
    }
    //填写正确答案
    for (int i = 1; i <= 7; ++i)
    {
      // The answertrue text is searched for the digits 1 to 7, each mapping to a letter. For
      // example, "134" gives A, C and D. The list is always in A to G order, whatever order the
      // digits appear in.
      if (answers.Contains(i.ToString()))
      {
        if (i == 1)
          answerList.Add("A");
        if (i == 2)
          answerList.Add("B");
        if (i == 3)
          answerList.Add("C");
        if (i == 4)
          answerList.Add("D");
        if (i == 5)
          answerList.Add("E");
        if (i == 6)
          answerList.Add("F");
        if (i == 7)
          answerList.Add("G");
      }
    }
    //设置内容
    string content = string.Empty;
    float height = 0;
    // A true/false question uses only the first two buttons with fixed labels, hides buttons 3 to
    // 7 and has no submit button.
    if (qt.Equals(QuestionType.RightOrWrong))
    {
      content = "正确";
      Transform tt = an[0].transform.FindChild("q");
      tt.GetComponent<tk2dTextMesh>().text = content;
      //设置文本位置
      float textHeight = tt.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(content).size.y;
      // Option height is the text height plus 0.22 padding above and below. The sliced sprite is
      // sized in pixels at 100 per unit, so a text 0.3 tall gives 0.74 units, 74 pixels, centred
      // 0.37 below the cursor.
      height = textHeight + spaceAnTile * 2;
      an[0].GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, height*100);
      an[0].transform.localPosition = new Vector3(0, currentDown - height / 2, 0);
      currentDown = currentDown - height;

      content = "错误";
      tt = an[1].transform.FindChild("q");
      tt.GetComponent<tk2dTextMesh>().text = content;
      //设置文本位置
      textHeight = tt.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(content).size.y;
      height = textHeight + spaceAnTile * 2;
      an[1].GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, height*100);
      an[1].transform.localPosition = new Vector3(0, currentDown - height / 2, 0);
      currentDown = currentDown - height;

      // Hides an[2] to an[6].
      for (int i = 3; i <= 7; ++i)
      {
        an[i - 1].SetActive(false);
      }
      typeText.GetComponent<tk2dTextMesh>().text = "判断";
      submit.SetActive(false);
    }
    else
    {
      // Single-choice answers on tap; only multi-choice needs the submit button.
      if (qt.Equals(QuestionType.Single))
      {
        typeText.GetComponent<tk2dTextMesh>().text = "单选";
        submit.SetActive(false);
      }
      else
      {
        typeText.GetComponent<tk2dTextMesh>().text = "多选";
        submit.SetActive(true);
      }
      for (int i = 1; i <= 7; ++i)
      {
        // Columns an1 to an7 hold the option texts. An empty text hides its button and takes no
        // space, so the options that are present stack without gaps.
        content = dr["an" + i.ToString()].ToString();
        if (content.Equals(string.Empty))
        {
          an[i - 1].SetActive(false);
          continue;
        }
        else
        {
          an[i - 1].SetActive(true);
          Transform tt = an[i - 1].transform.FindChild("q");
          tt.GetComponent<tk2dTextMesh>().text = content;
          //设置文本位置
          float textHeight = tt.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(content).size.y;
          height = textHeight + spaceAnTile * 2;
          an[i - 1].GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, height*100);
          an[i - 1].transform.localPosition = new Vector3(0, currentDown - height / 2, 0);
          currentDown = currentDown - height;
          continue;
        }
      }
    }

    // Outside review, explainPosY_noSubmit records the spot directly under the options and
    // explainPosY_haveSubmit the spot under the submit button. onReSetScrollArea picks one of them
    // depending on whether submit is still shown.
    if (type != 3 && type != 11)
    {
      if (submit.activeSelf)
      {
        explainPosY_noSubmit = currentDown;
        // Example: an 80-pixel submit is 0.8 units. With the cursor at 0, its centre sits at -0.52
        // and the cursor moves to -1.04.
        float submitHeight = submit.GetComponent<tk2dSlicedSprite>().dimensions.y/100;
        submit.transform.localPosition = new Vector3(0, currentDown - space - submitHeight / 2, 0);
        currentDown = currentDown - space - submitHeight - space;
        explainPosY_haveSubmit = currentDown;
      }
      else
      {
        explainPosY_haveSubmit = explainPosY_noSubmit = currentDown;
      }
    }
    else
    {
      // Review mode never shows submit, so both explanation positions are the same.
      explainPosY_haveSubmit = explainPosY_noSubmit = currentDown;
      submit.SetActive(false);
    }
    //解析
    string explainString = dr["explain"].ToString();
    explainString = MyTool.getWrapByRegexTK2D(explainString);
    explain.transform.FindChild("q").GetComponent<tk2dTextMesh>().text = explainString;
    float explainHeight = explain.transform.FindChild("q").GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(explainString).size.y;
    string anString = string.Empty;
    // Answer letters are joined without separators, for example "AC".
    for (int i = 1; i <= answerList.Count; ++i)
    {
      anString += answerList[i - 1];
    }
    explain.transform.FindChild("an").GetComponent<tk2dTextMesh>().text = "答案 ： " + anString;
    // int.Parse throws on non-numeric text. Stars 1 to starNum are shown selected and the rest
    // plain; zero or a negative value shows all five plain.
    int starNum = int.Parse(dr["diff_degree"].ToString());
    if (starNum >= 1)
    {
      for (int i = 1; i <= starNum; ++i)
      {
        star[i - 1].GetComponent<tk2dSprite>().SetSprite("exam_degree_selected"+nightStr);
      }
      if (starNum < 5)
      {
        for (int i = starNum + 1; i <= 5; ++i)
        {
          star[i - 1].GetComponent<tk2dSprite>().SetSprite("exam_degree" + nightStr);
        }
      }
    }
    else
    {
      for (int i = 1; i <= 5; ++i)
      {
        star[i - 1].GetComponent<tk2dSprite>().SetSprite("exam_degree"+nightStr);
      }
    }

    // The explanation's height, text plus 1 plus the gap, is always subtracted from the cursor,
    // even while it is hidden. onReSetScrollArea takes it back out of the content length when the
    // explanation is hidden.
    explain.transform.localPosition = new Vector3(0, currentDown, 0);
    contentExplainHeight = (explainHeight + 1 + space);
    currentDown = currentDown - contentExplainHeight;
    if (type == 3 || type == 11)
    {
      explain.SetActive(true);
    }
    else
    {
      explain.SetActive(false);
    }
    // The ad is hidden and both ids are set to -1 when no ad source exists or it returns no block.
    contentNativeHeight = 0;
    NativeInfoBlock nb = null;
    if (nativeAdExam != null)
    {
      nb = nativeAdExam.getImage();
    }
    if (nb == null)
    {
      if (native != null)
      {
        native.SetActive(false);
      }
      nativeIndex = -1;
      nativeFlag = -1;
    }
    else
    {
      native.SetActive(true);
      nativeIndex = nb.index;
      nativeFlag = nb.outDateFlag;
      GameObject imagee = native.transform.FindChild("image").gameObject;
      native.GetComponent<MeshRenderer>().enabled = true;
      imagee.GetComponent<SpriteRenderer>().sprite = null;
      imagee.GetComponent<SpriteRenderer>().sprite = nb.image;
      imagee.GetComponent<BoxCollider>().enabled = true;
      // The collider matches the texture size at 100 pixels per unit. The scale applies a further
      // 0.95 factor, so the collider scales with the image.
      imagee.GetComponent<BoxCollider>().size = new Vector3((nb.image.texture.width) / 100f, (nb.image.texture.height) / 100f, 0f);
      imagee.transform.localScale = new Vector3(nb.scaleImage * 0.95f, nb.scaleImage * 0.95f, 1);
      // Titles over 23 characters are cut to 23 characters plus "...".
      if (nb.title.Length > 23)
      {
        native.transform.FindChild("title").GetComponent<tk2dTextMesh>().text = nb.title.Substring(0, 23) + "...";
      }
      else
      {
        native.transform.FindChild("title").GetComponent<tk2dTextMesh>().text = nb.title;
      }
      GameObject logo_right_image = native.transform.FindChild("logo_right").gameObject;
      if (nb.logo_right != null)
      {
        logo_right_image.GetComponent<SpriteRenderer>().sprite = null;
        logo_right_image.GetComponent<SpriteRenderer>().sprite = nb.logo_right;
        logo_right_image.transform.localScale = new Vector3(nb.scaleLogoRight * 0.95f, nb.scaleLogoRight * 0.95f, 1);
        // The logo sits in the bottom-right corner under the scaled image. x is half the image
        // width minus half the logo width; y is the image bottom, 0.6 lower for the title strip,
        // plus half the logo height. The /200 terms are halves of the 100 pixels per unit.
        logo_right_image.transform.localPosition = new Vector3(nb.image.texture.width * nb.scaleImage * 0.95f / 200 - (nb.logo_right.texture.width) * nb.scaleLogoRight * 0.95f / 200, (-nb.image.texture.height) * nb.scaleImage * 0.95f / 100 + (-0.6f) + (nb.logo_right.texture.height) * nb.scaleLogoRight * 0.95f / 200, 0);
      }
      else
      {
        logo_right_image.GetComponent<SpriteRenderer>().sprite = null;
      }
      GameObject logo_left_image = native.transform.FindChild("logo_left").gameObject;
      if (nb.logo_left != null)
      {
        logo_left_image.GetComponent<SpriteRenderer>().sprite = null;
        logo_left_image.GetComponent<SpriteRenderer>().sprite = nb.logo_left;
        logo_left_image.transform.localScale = new Vector3(nb.scaleLogoLeft * 0.95f, nb.scaleLogoLeft * 0.95f, 1);
        // Mirror of the right logo, placed at the left edge.
        logo_left_image.transform.localPosition = new Vector3((-nb.image.texture.width) * nb.scaleImage * 0.95f / 200 + (nb.logo_left.texture.width) * nb.scaleLogoLeft * 0.95f / 200, (-nb.image.texture.height) * nb.scaleImage * 0.95f / 100 + (-0.6f) + (nb.logo_left.texture.height) * nb.scaleLogoLeft * 0.95f / 200, 0);
      }
      else
      {
        logo_left_image.GetComponent<SpriteRenderer>().sprite = null;
      }
      //显示原生广告
      native.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(640, nb.image.texture.height * nb.scaleImage * 0.95f + 60f + 5);
      imagee.transform.localPosition = new Vector3(0, -nb.image.texture.height * nb.scaleImage / 200 * 0.95f - 0.6f, 0);
      native.transform.FindChild("mask").GetComponent<tk2dSlicedSprite>().dimensions = native.GetComponent<tk2dSlicedSprite>().dimensions;
      // In review the ad goes below the shown explanation; otherwise it takes the slot the hidden
      // explanation would fill.
      if (type == 3 || type == 11)
      {
        explain.SetActive(true);
        native.transform.localPosition = new Vector3(0, currentDown - space, 0);
      }
      else 
      {
        explain.SetActive(false);
        native.transform.localPosition = new Vector3(0, currentDown + contentExplainHeight, 0);
      }
      // The cursor drops by the ad height plus two gaps. contentNativeHeight keeps the ad height
      // plus one gap so that onReSetScrollArea can place the ad relative to the cursor.
      currentDown -= (native.GetComponent<tk2dSlicedSprite>().dimensions.y / 100 + space + space);
      contentNativeHeight = native.GetComponent<tk2dSlicedSprite>().dimensions.y / 100 + space;
    }

    // Scrolling is sized only after every block is placed, and setActive then marks the answers
    // for review types.
    GetComponent<tk2dUIScrollableArea>().enabled = true;
    onReSetScrollArea();

    //重置解析与有下答案按钮
    setActive();
  }

  //重新设置ScrollView的高度
  private void onReSetScrollArea()
  {
    // The content length is the distance from the stem top to the cursor plus one gap. When the
    // explanation is hidden, its reserved height is taken off and the ad is raised into its slot.
    // Example: contentTop 4, cursor -6 and a hidden explanation 2 tall give 4 + 6 - 2 + 0.12 =
    // 8.12.
    float s = 0;
    if (qt.Equals(QuestionType.Multi))
    {
      // For multi-choice, review types have no submit button, so they use the same arithmetic as
      // single-choice.
      if (type == 3 || type == 11)
      {
        if (explain.activeSelf)
        {
          s = contentTop - currentDown + space;

          if (native != null && native.activeSelf)
          {
            native.transform.localPosition = new Vector3(0, currentDown + contentNativeHeight, 0);
          }
        }
        else
        {
          s = contentTop - currentDown - contentExplainHeight + space;
          if (native != null && native.activeSelf)
          {
            native.transform.localPosition = new Vector3(0, currentDown + contentExplainHeight + contentNativeHeight, 0);
          }
        }
      }
      else
      {
        // Before submission the explanation sits under the submit button.
        if (submit.activeSelf)
        {
          explain.transform.localPosition = new Vector3(0, explainPosY_haveSubmit, 0);
          if (explain.activeSelf)
          {
            s = contentTop - currentDown + space;

            if (native != null && native.activeSelf)
            {
              native.transform.localPosition = new Vector3(0, currentDown + contentNativeHeight, 0);
            }
          }
          else
          {
            s = contentTop - currentDown - contentExplainHeight + space;
            if (native != null && native.activeSelf)
            {
              native.transform.localPosition = new Vector3(0, currentDown + contentExplainHeight + contentNativeHeight, 0);
            }
          }
        }
        else
        {
          // After submission the explanation moves up under the options. The length shrinks and
          // the ad rises by 0.85 to close the space the hidden submit button left.
          explain.transform.localPosition = new Vector3(0, explainPosY_noSubmit, 0);
          if (explain.activeSelf)
          {
            s = contentTop - currentDown + space - 0.85f;

            if (native != null && native.activeSelf)
            {
              native.transform.localPosition = new Vector3(0, currentDown + contentNativeHeight + 0.85f, 0);
            }
          }
          else
          {
            s = contentTop - currentDown - contentExplainHeight + space - 0.85f;
            if (native != null && native.activeSelf)
            {
              native.transform.localPosition = new Vector3(0, currentDown + contentExplainHeight + contentNativeHeight + 0.85f, 0);
            }
          }
        }
      }
    }
    else //单选，判断
    {
      if (explain.activeSelf)
      {
        s = contentTop - currentDown + space;

        if (native != null && native.activeSelf)
        {
          native.transform.localPosition = new Vector3(0, currentDown + contentNativeHeight, 0);
        }
      }
      else
      {
        s = contentTop - currentDown - contentExplainHeight + space;
        if (native != null && native.activeSelf)
        {
          native.transform.localPosition = new Vector3(0, currentDown + contentExplainHeight + contentNativeHeight, 0);
        }
      }
    }

    GetComponent<tk2dUIScrollableArea>().ContentLength = s;
  }

  /// <summary>
  /// Broadcasts the zoom event, then creates the zoom object and sends it the picture through
  /// SendMessage, which needs a method named init on one of that object's components.
  /// </summary>
  private void onPicClick(tk2dUIItem uiitem)
  {
    Messenger.Broadcast<bool>("onScalePic", true);
    GameObject touchScale = (GameObject)MonoBehaviour.Instantiate(touchScaleInstantiate);
    touchScale.SendMessage("init", pic);
  }

  /// <summary>
  /// On release the unpressed colour returns, except for multi-choice options already in
  /// selectList, which stay pressed; nothing changes once the question is finished.
  /// </summary>
  private void onUpAn(tk2dUIItem uiitem)
  {
    if (isFinish)
    {
      return;
    }
    if (qt.Equals(QuestionType.Multi))
    {
      if (selectList.Contains(uiitem.gameObject.name))
      {
        return;
      }
      uiitem.GetComponent<tk2dSlicedSprite>().color = buttonUpColor;
    }
    else
    {
      uiitem.GetComponent<tk2dSlicedSprite>().color = buttonUpColor;
    }
  }

  /// <summary>
  /// Shows the pressed colour while a finger is down, until the question is finished.
  /// </summary>
  private void onDownAn(tk2dUIItem uiitem)
  {
    if (isFinish)
    {
      return;
    }
    if (qt.Equals(QuestionType.Multi))
    {
      
      uiitem.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
    }
    else
    {
      uiitem.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
    }

  }
  //多选答题时点击提交按钮
  private void onClickSubmit()
  {
    if (isFinish)
    {
      return;
    }

    // Multi-choice needs at least two picks, so a single selection only shows a toast and leaves
    // the question open.
    if (selectList.Count <= 1)
    {
      UnityControl.Toast("请选择至少2个答案", ToastGravity.ToastGravityBottom);
      return;
    }
    isFinish = true;

    bool isright = true;
    //提交后去掉按钮
    submit.SetActive(false);
    SaveState ss = new SaveState(false);
    ss.RealNum = realNum;
    // Every correct option is marked right. Whether it was picked is read from its background
    // colour, which matches buttonDownColor for selected options because onNight swaps both
    // together.
    for (int i = 0; i <= an.Length - 1; i++)
    {
      if (answerList.Contains(an[i].name))
      {
        an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_right"+nightStr);
        an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder += 2;
        an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = rightColor;
        if (an[i].GetComponent<tk2dSlicedSprite>().color == buttonDownColor)
        {
          ss.setState(an[i].name, SaveState.Answer.Right, SaveState.Select.Yes);
        }
        else
        {
          ss.setState(an[i].name, SaveState.Answer.Right, SaveState.Select.No);
        }
      }
    }
    // Each picked letter that is not an answer is marked wrong and recorded as picked.
    for (int i = 0; i <= selectList.Count - 1; i++)
    {
      if (!answerList.Contains(selectList[i]))
      {
        isright = false;
        for (int j = 1; j <= an.Length; ++j)
        {
          if (an[j-1].name.Equals(selectList[i]))
          {
            ss.setState(an[j - 1].name, SaveState.Answer.Worng, SaveState.Select.Yes);
            an[j - 1].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_wrong"+nightStr);
            an[j - 1].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
            an[j - 1].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = wrongColor;
            break;
          }
        }
      }
    }

    // No wrong picks together with equal counts means the picks exactly match the answers.
    // Example: answers A and C with picks A and B fails on B; picks A, C and D fails on D.
    if (selectList.Count != answerList.Count)
    {
      isright = false;
    }
    if (isright)
    {
      // A correct answer carries no saved state.
      ss.clear();
      ss = null;
      onCorrect();
    }
    else
    {

      onIncorrect(ss);
    }
  }
  
  //点击按钮
  private void onClickAn(tk2dUIItem uiitem)
  {
    if (isFinish)
    {
      return;
    }
    uiitem.GetComponent<tk2dSlicedSprite>().color = buttonDownColor;
    if (!qt.Equals(QuestionType.Multi))
    {
      isFinish = true;
      // All options are repainted, correct ones as right and the rest as neutral, before the
      // tapped wrong option is marked.
      for (int i = 0; i <= an.Length - 1; i++)
      {
        if (answerList.Contains(an[i].name))
        {
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_right" + nightStr);
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = rightColor;
        }
        else
        {
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_circle" + nightStr);
          an[i].transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 12;
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = noneColor;
        }
      }
      // Single-choice and true/false are judged against the first answer letter only.
      if (uiitem.gameObject.name.Equals(answerList[0]))
      {
        onCorrect();
      }
      else
      {
        // The saved state records the tapped option as wrong and picked, and the right option as
        // not picked.
        SaveState ss = new SaveState(false);
        ss.setState(uiitem.gameObject.name, SaveState.Answer.Worng, SaveState.Select.Yes);
        ss.setState(answerList[0], SaveState.Answer.Right, SaveState.Select.No);
        ss.RealNum = this.realNum;
        onIncorrect(ss);
        uiitem.transform.FindChild("circle").GetComponent<tk2dSprite>().SetSprite("exam_wrong" + nightStr);
        uiitem.transform.FindChild("circle").GetComponent<tk2dSprite>().SortingOrder = 15;
        uiitem.transform.FindChild("q").GetComponent<tk2dTextMesh>().color = wrongColor;
      }
    }
    else
    {
      // A second tap on a selected option removes it and restores the unpressed colour; a first
      // tap adds it and keeps the pressed colour set above.
      if (selectList.Contains(uiitem.gameObject.name))
      {
        selectList.Remove(uiitem.gameObject.name);
        uiitem.GetComponent<tk2dSlicedSprite>().color = buttonUpColor;
      }
      else
      {
        selectList.Add(uiitem.gameObject.name);
      }
    }
  }

  /// <summary>
  /// Reports a click only while the ad is visible and a source exists, passing the index and flag
  /// of the block that was shown.
  /// </summary>
  private void onClickNative()
  {
    if (native != null && native.activeSelf && nativeAdExam != null)
    {
      nativeAdExam.onClickNative(nativeIndex, nativeFlag);
    }
  }

  private void onShowNative()
  {
    if (native != null && native.activeSelf && nativeAdExam != null)
    {
      nativeAdExam.onShowNative(nativeIndex, nativeFlag);
    }
  }

  //点击解析按钮的处理
  private void onButtonExplain()
  {
    // Toggling the explanation changes the content height, so the scroll area is recomputed.
    explain.SetActive(!explain.activeSelf);
    onReSetScrollArea();
  }
  //错误的时候调用
  private void onIncorrect(SaveState ss)
  {
    // Type 0 sends the saved state with the event. Other types send the bare event, open the
    // explanation when Exchange.isAutoExplain is set and recompute the layout.
    if (type == 0) //每日一练
    {
      Messenger.Broadcast<SaveState>("onIncorrect", ss);
    }
    else //练题目
    {
      Messenger.Broadcast("onIncorrect");
      if (Exchange.isAutoExplain)
      {
        explain.SetActive(true);
      }
      onReSetScrollArea();
    }
  }

  //正确的时候调用
  private void onCorrect()
  {
    // Both branches broadcast the same event; the layout is recomputed afterwards.
    if (type == 0) //每日一练
    {
      Messenger.Broadcast("onCorrect");
    }
    else 
    {
      Messenger.Broadcast("onCorrect");
    }
    onReSetScrollArea();
  }
  //夜间模式
  private void onNight()
  {
    // nightStr makes each direction run once: switching to night when the suffix is already set,
    // or to day when it is empty, returns at once.
    if (Exchange.isNight)
    {
      if (!nightStr.Equals(string.Empty))
      {
        return;
      }
      nightStr = "_night";
      
      // Live colours are compared with the old day values in the colour fields, which are replaced
      // only at the end; setting the fields first would make these comparisons miss.
      for (int i = 0; i <= an.Length - 1; i++)
      {
        tk2dSlicedSprite back = an[i].GetComponent<tk2dSlicedSprite>();
        if (back.color == buttonDownColor)
        {
          back.color = StaticValues.nightButtonDownColor;
        }
        else if (back.color == buttonUpColor)
        {
          back.color = StaticValues.nightButtonUpColor;
        }
        tk2dSprite s = an[i].transform.FindChild("circle").GetComponent<tk2dSprite>();
        // The night suffix is appended to the current sprite name, for example "exam_right"
        // becomes "exam_right_night", and switching to day strips it again.
        s.SetSprite(s.CurrentSprite.name + nightStr);
        an[i].transform.FindChild("circle/t").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
        if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color == noneColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
        }
        else if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color == rightColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.nightRightColor;
        }
        else if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color == wrongColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.nightWrongColor;
        }
      }
      question.GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      question.transform.FindChild("type").GetComponent<tk2dSprite>().SetSprite("type_night");
      explain.transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      typeText.GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      explain.transform.FindChild("an").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      explain.transform.FindChild("t").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      explain.transform.FindChild("star").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      for (int i = 1; i <= 5; ++i)
      {
        tk2dSprite s = explain.transform.FindChild("star/star" + i.ToString()).GetComponent<tk2dSprite>();
        s.SetSprite(s.CurrentSprite.name + nightStr);
      }
      // The colour fields now hold the night set, so options painted later by loadData or the
      // answer handlers use night colours.
      submit.GetComponent<tk2dSlicedSprite>().color = StaticValues.nightSubmit;
      submit.transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.nightColorWord;
      rightColor = StaticValues.nightRightColor;
      wrongColor = StaticValues.nightWrongColor;
      noneColor = StaticValues.nightColorWord;
      buttonDownColor = StaticValues.nightButtonDownColor;
      buttonUpColor = StaticValues.nightButtonUpColor;
      if (native != null)
      {
        // The mask renderer is turned on in night mode to cover the ad, and turned off again in
        // day mode.
        native.transform.FindChild("mask").GetComponent<MeshRenderer>().enabled = true;
      }
    }
    else
    {
      if (nightStr.Equals(string.Empty))
      {
        return;
      }
      for (int i = 0; i <= an.Length - 1; i++)
      {
        tk2dSlicedSprite back = an[i].GetComponent<tk2dSlicedSprite>();
        if (back.color == buttonDownColor)
        {
          back.color = StaticValues.dayButtonDownColor;
        }
        else if (back.color.Equals(buttonUpColor))
        {
          back.color = StaticValues.dayButtonUpColor;
        }
        tk2dSprite s = an[i].transform.FindChild("circle").GetComponent<tk2dSprite>();
        if (!nightStr.Equals(string.Empty))
        {
          // Removes the night suffix so the sprite returns to its day name.
          s.SetSprite(s.CurrentSprite.name.Replace(nightStr, string.Empty));
        }
        an[i].transform.FindChild("circle/t").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
        if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color == noneColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
        }
        else if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color == rightColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.dayRightColor;
        }
        else if (an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color== wrongColor)
        {
          an[i].transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.dayWrongColor;
        }
      }
      question.GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      question.transform.FindChild("type").GetComponent<tk2dSprite>().SetSprite("type");
      explain.transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      typeText.GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      explain.transform.FindChild("an").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      explain.transform.FindChild("t").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      explain.transform.FindChild("star").GetComponent<tk2dTextMesh>().color = StaticValues.dayColorWord;
      if (!nightStr.Equals(string.Empty))
      {
        for (int i = 1; i <= 5; ++i)
        {
          tk2dSprite s = explain.transform.FindChild("star/star" + i.ToString()).GetComponent<tk2dSprite>();
          s.SetSprite(s.CurrentSprite.name.Replace(nightStr, string.Empty));
        }
      }
      submit.GetComponent<tk2dSlicedSprite>().color = StaticValues.daySubmit;
      submit.transform.FindChild("q").GetComponent<tk2dTextMesh>().color = StaticValues.dayButtonUpColor;
      rightColor = StaticValues.dayRightColor;
      wrongColor = StaticValues.dayWrongColor;
      noneColor = StaticValues.dayColorWord;
      buttonDownColor = StaticValues.dayButtonDownColor;
      buttonUpColor = StaticValues.dayButtonUpColor;
      // The suffix is cleared last because the Replace calls above still need it.
      nightStr = string.Empty;
      if (native != null)
      {
        native.transform.FindChild("mask").GetComponent<MeshRenderer>().enabled = false;
      }
    }
  }

  private void onScalePic(bool isScale)
  {
  }

  /// <summary>
  /// Handles the setMiddle event: only the page matching middle loads and plays its video and
  /// reports an ad impression; every other page just resets its quad material.
  /// </summary>
  private void onMiddle(GameObject middle, GameObject video)
  {
    if (gameObject.Equals(middle))
    {
      if (!videoName.Equals(string.Empty))
      {
        fakeVideo.renderer.material = videoMaterial;
        //视频播放

        video.GetComponent<MediaPlayerCtrl>().OnReady += () =>
        {
          video.GetComponent<MediaPlayerCtrl>().m_TargetMaterial = fakeVideo;
          video.GetComponent<MediaPlayerCtrl>().Play();
        };
        
        video.GetComponent<MediaPlayerCtrl>().Load("file://" + Application.persistentDataPath + "/data/video/" + videoName);
      }
      else
      {
        fakeVideo.renderer.material = videoMaterial;
      }
      //显示原生广告
      onShowNative();
    }
    else
    {
      fakeVideo.renderer.material = videoMaterial;
    }
  }

  /// <summary>
  /// The extension is stripped before Resources.Load because resource paths carry no extension. The
  /// file is stored as TextAsset bytes and decoded with LoadImage, which replaces the 16x16
  /// placeholder size.
  /// </summary>
  private float loadPic(float currentPicTop)
  {
    if (picName.Equals(string.Empty))
    {
      pic.GetComponent<SpriteRenderer>().sprite = null;
      pic.GetComponent<BoxCollider>().enabled = false;
      // The old sprite is dropped first so that UnloadUnusedAssets can free the previous texture.
      Resources.UnloadUnusedAssets();
      return 0;
    }
    pic.GetComponent<SpriteRenderer>().sprite = null;
    Resources.UnloadUnusedAssets();
    pic.GetComponent<BoxCollider>().enabled = true;
    picName = picName.Substring(0, picName.LastIndexOf("."));
    TextAsset tex = Resources.Load<TextAsset>("image/" + picName);
    if (tex == null)
    {
      Debug.LogError(picName + " is not found! realNum is " + realNum);
      pic.GetComponent<BoxCollider>().enabled = false;
      return 0;
    }
    byte[] data = tex.bytes;
    if (data != null)
    {
      Texture2D tex2d = new Texture2D(16, 16, TextureFormat.RGBA32, false);
      tex2d.LoadImage(data);
      float pw = tex2d.width;
      float ph = tex2d.height;
      data = null;
      Sprite sp = Sprite.Create(tex2d, new Rect(0, 0, pw, ph), new Vector2(0.5f, 0.5f));
      pic.GetComponent<SpriteRenderer>().sprite = sp;

      // Images wider than 640 pixels are scaled to 640. Example: 1280x720 gives a scale of 0.5, a
      // shown height of 3.6 units, a centre 1.8 below the top and a return value of 3.6.
      if (pw > 640)
      {
        float scale = 640 / pw;
        pic.transform.localScale = new Vector3(scale, scale, 1);
        pic.transform.localPosition = new Vector3(0, currentPicTop - (ph * scale) / 200, 0);
        pic.GetComponent<BoxCollider>().size = new Vector3(scale * pw / 100, scale * ph / 100, 0.1f);
        return (ph * scale) / 100;
      }
      else
      {
        pic.transform.localPosition = new Vector3(0, currentPicTop - (ph) / 200, 0);
        pic.GetComponent<BoxCollider>().size = new Vector3(pw / 100, ph / 100, 0.1f);
        return (ph) / 100;
      }
    }
    pic.GetComponent<BoxCollider>().enabled = false;
    Debug.LogError(picName+" is not found");
    return 0;
  }

  /// <summary>
  /// The video slot has a fixed height of 2.24 units, with the quad centred 1.12 below the top.
  /// </summary>
  private float loadVideo(float currentVideoTop)
  {
    if (videoName.Equals(string.Empty))
    {
      fakeVideo.SetActive(false);
      return 0;
    }
    fakeVideo.SetActive(true);
    fakeVideo.transform.localPosition = new Vector3(0, currentVideoTop - 1.12f, 0);
    return 2.24f;
  }

  // 清空数据
  private void clear()
  {
    pic.GetComponent<SpriteRenderer>().sprite = null;
    answerList.Clear();
    selectList.Clear();
    if (!videoName.Equals(string.Empty))
    {
      fakeVideo = null;
    }
    Resources.UnloadUnusedAssets();
  }

  /// <summary>
  /// Repeats init's visible-length calculation from the current stem top and panelDownHeight, after
  /// scrolling back to the top.
  /// </summary>
  void RefleshLayout(float newY)
  {

    GetComponent<tk2dUIScrollableArea>().SetScrollPercentWithoutEvent(0f);
    Vector3 vv = new Vector3(0, -4.8f * UIadaptation.getXY().y, 0);
    vv = GetComponent<tk2dUIScrollableArea>().contentContainer.transform.InverseTransformPoint(vv);
    GetComponent<tk2dUIScrollableArea>().VisibleAreaLength = contentTop - vv.y - panelDownHeight;

  }

  void setBanner(float newY)
  {
  }
}
