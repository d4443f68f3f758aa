/*
 * Holds the curve data for one growth chart as thirteen lists: seven SD-named lists, five
 * ordinal-named lists of BaseCurveSegment, and one GrowthData list of GrowthCurveSegment. Each
 * list is created the first time its property is read, and that same instance is returned
 * afterwards. Callers fill a curve by adding segments to the returned list. The properties have no
 * setter, so a list can be emptied or added to but never swapped for another.
 */
using System.Collections.Generic;

namespace Cyriza.WinApp.GrowthCurve
{
  /// <summary>
  /// 将XML对象转为类图中的对象
  /// </summary>
  public class GrowthCurveConvertModel
  {
    /// <summary>
    /// Backing lists stay null until their property is first read, so a fresh instance holds no
    /// lists at all.
    /// </summary>
    private List<BaseCurveSegment> _threeSD;
    private List<BaseCurveSegment> _twoSD;
    private List<BaseCurveSegment> _oneSD;
    private List<BaseCurveSegment> _median;
    private List<BaseCurveSegment> _oneSDneg;
    private List<BaseCurveSegment> _twoSDneg;
    private List<BaseCurveSegment> _threeSDneg;
    /// <summary>
    /// These five lists have the same lazy pattern as the SD-named ones above and differ only in
    /// name.
    /// </summary>
    private List<BaseCurveSegment> _ninetyseventh;
    private List<BaseCurveSegment> _eightyfiveth;
    private List<BaseCurveSegment> _fiftyth;
    private List<BaseCurveSegment> _fifteenth;
    private List<BaseCurveSegment> _third;
    /// <summary>
    /// The only list typed GrowthCurveSegment; the other twelve hold BaseCurveSegment.
    /// </summary>
    private List<GrowthCurveSegment> _growthData;

    #region Constructor
    /// <summary>
    /// Creates nothing up front; every list is built on demand by its getter.
    /// </summary>
    public GrowthCurveConvertModel()
    {

    } 
    #endregion

    #region Properties
    /// <summary>
    /// Reading ThreeSD twice returns the same list, so segments added after the first read are
    /// visible through the second.
    /// </summary>
    public List<BaseCurveSegment> ThreeSD
    {
      get
      {
        // The null check makes creation happen once per instance; the later reads skip it.
        if (_threeSD == null)
        {
          _threeSD = new List<BaseCurveSegment>();
        }
        return _threeSD;
      }
    }

    public List<BaseCurveSegment> TwoSD
    {
      get
      {
        if (_twoSD == null)
        {
          _twoSD = new List<BaseCurveSegment>();
        }
        return _twoSD;
      }
    }

    public List<BaseCurveSegment> OneSD
    {
      get
      {
        if (_oneSD == null)
        {
          _oneSD = new List<BaseCurveSegment>();
        }
        return _oneSD;
      }
    }

    public List<BaseCurveSegment> Median
    {
      get
      {
        if (_median == null)
        {
          _median = new List<BaseCurveSegment>();
        }
        return _median;
      }
    }

    public List<BaseCurveSegment> OneSDneg
    {
      get
      {
        if (_oneSDneg == null)
        {
          _oneSDneg = new List<BaseCurveSegment>();
        }
        return _oneSDneg;
      }
    }

    public List<BaseCurveSegment> TwoSDneg
    {
      get
      {
        if (_twoSDneg == null)
        {
          _twoSDneg = new List<BaseCurveSegment>();
        }
        return _twoSDneg;
      }
    }

    public List<BaseCurveSegment> ThreeSDneg
    {
      get
      {
        if (_threeSDneg == null)
        {
          _threeSDneg = new List<BaseCurveSegment>();
        }
        return _threeSDneg;
      }
    }

    public List<BaseCurveSegment> Ninetyseventh
    {
      get
      {
        if (_ninetyseventh == null)
        {
          _ninetyseventh = new List<BaseCurveSegment>();
        }
        return _ninetyseventh;
      }
    }

    public List<BaseCurveSegment> Eightyfiveth
    {
      get
      {
        if (_eightyfiveth == null)
        {
          _eightyfiveth = new List<BaseCurveSegment>();
        }
        return _eightyfiveth;
      }
    }

    public List<BaseCurveSegment> Fiftyth
    {
      get
      {
        if (_fiftyth == null)
        {
          _fiftyth = new List<BaseCurveSegment>();
        }
        return _fiftyth;
      }
    }

    public List<BaseCurveSegment> Fifteenth
    {
      get
      {
        if (_fifteenth == null)
        {
          _fifteenth = new List<BaseCurveSegment>();
        }
        return _fifteenth;
      }
    }

    public List<BaseCurveSegment> Third
    {
      get
      {
        if (_third == null)
        {
          _third = new List<BaseCurveSegment>();
        }
        return _third;
      }
    }

    /// <summary>
    /// Works like the curve getters, but yields a list of GrowthCurveSegment.
    /// </summary>
    public List<GrowthCurveSegment> GrowthData
    {
      get
      {
        if (_growthData == null)
        {
          _growthData = new List<GrowthCurveSegment>();
        }
        return _growthData;
      }
    } 
    #endregion
  }
}
