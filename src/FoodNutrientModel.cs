/*
 * Holds the nutrient values of one food as nullable doubles, one bindable property per nutrient,
 * 27 in all. Each setter sends the property name and a reference to its backing field to
 * SetPropertyValue, inherited from CompareDataModel, which stores the value. CopyFrom copies every
 * nutrient through these setters, so copying behaves the same as setting each value by hand.
 * FoodCollectionModel fills most of these values from database columns and uses null for DBNull.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace Cyriza.WinApp.GrowthCurve
{
    public class FoodNutrientModel : CompareDataModel
    {
        /// <summary>
        /// One nullable backing field per property; null means no value, which is different from a
        /// measured 0.
        /// </summary>
        private double? _water,
                        _energy,
                        _energy_kj,
                        _protein,
                        _fat,
                        _carbohydra,
                        _fiber,
                        _cholesterol,
                        _ash,
                        _vita,
                        _carotene,
                        _thiamin,
                        _riboflavin,
                        _niacin,
                        _vitc,
                        _vite,
                        _a_vite,
                        _ca,
                        _p,
                        _k,
                        _na,
                        _mg,
                        _fe,
                        _zn,
                        _se,
                        _cu,
                        _mn;



        /// <summary>
        /// All values start as null until they are set.
        /// </summary>
        public FoodNutrientModel()
        {
        }

        /// <summary>
        /// Bindable(true) from System.ComponentModel marks the property as a binding candidate for
        /// designers; it does not change runtime behaviour.
        /// </summary>
        [Bindable(true)]
        public double? Water
        {
            get
            {
                return this._water;
            }
            set
            {
                // The name string must stay identical to the property name, including case, so
                // that renaming one requires renaming the other.
                SetPropertyValue<double?>("Water", ref this._water, value);
            }
        }

         [Bindable(true)]
        public double? Energy
        {
            get
            {
                return this._energy;
            }
            set
            {
                SetPropertyValue<double?>("Energy", ref this._energy, value);
            }
        }

        /// <summary>
        /// Energy and Energy_KJ are stored independently; nothing in this class converts one into
        /// the other or keeps them consistent.
        /// </summary>
        [Bindable(true)]
        public double? Energy_KJ
        {
            get
            {
                return this._energy_kj;
            }
            set
            {
                SetPropertyValue<double?>("Energy_KJ", ref this._energy_kj, value);
            }
        }

        [Bindable(true)]
        public double? Protein
        {
            get
            {
                return this._protein;
            }
            set
            {
                SetPropertyValue<double?>("Protein", ref this._protein, value);
            }
        }

        [Bindable(true)]
        public double? Fat
        {
            get
            {
                return this._fat;
            }
            set
            {
                SetPropertyValue<double?>("Fat", ref this._fat, value);
            }
        }

        [Bindable(true)]
        public double? Carbohydra
        {
            get
            {
                return this._carbohydra;
            }
            set
            {
                SetPropertyValue<double?>("Carbohydra", ref this._carbohydra, value);
            }
        }

        [Bindable(true)]
        public double? Fiber
        {
            get
            {
                return this._fiber;
            }
            set
            {
                SetPropertyValue<double?>("Fiber", ref this._fiber, value);
            }
        }

        [Bindable(true)]
        public double? Cholesterol
        {
            get
            {
                return this._cholesterol;
            }
            set
            {
                SetPropertyValue<double?>("Cholesterol", ref this._cholesterol, value);
            }
        }

        [Bindable(true)]
        public double? Ash
        {
            get
            {
                return this._ash;
            }
            set
            {
                SetPropertyValue<double?>("Ash", ref this._ash, value);
            }
        }

        /// <summary>
        /// Each property follows the same pattern: the getter returns the field and the setter
        /// delegates to SetPropertyValue with a matching name.
        /// </summary>
        [Bindable(true)]
        public double? Vita
        {
            get
            {
                return this._vita;
            }
            set
            {
                SetPropertyValue<double?>("Vita", ref this._vita, value);
            }
        }

        [Bindable(true)]
        public double? Carotene
        {
            get
            {
                return this._carotene;
            }
            set
            {
                SetPropertyValue<double?>("Carotene", ref this._carotene, value);
            }
        }

        [Bindable(true)]
        public double? Thiamin
        {
            get
            {
                return this._thiamin;
            }
            set
            {
                SetPropertyValue<double?>("Thiamin", ref this._thiamin, value);
            }
        }

        [Bindable(true)]
        public double? Riboflavin
        {
            get
            {
                return this._riboflavin;
            }
            set
            {
                SetPropertyValue<double?>("Riboflavin", ref this._riboflavin, value);
            }
        }

        [Bindable(true)]
        public double? Niacin
        {
            get
            {
                return this._niacin;
            }
            set
            {
                SetPropertyValue<double?>("Niacin", ref this._niacin, value);
            }
        }

        [Bindable(true)]
        public double? Vitc
        {
            get
            {
                return this._vitc;
            }
            set
            {
                SetPropertyValue<double?>("Vitc", ref this._vitc, value);
            }
        }

        [Bindable(true)]
        public double? Vite
        {
            get
            {
                return this._vite;
            }
            set
            {
                SetPropertyValue<double?>("Vite", ref this._vite, value);
            }
        }

        /// <summary>
        /// A_Vite has its own field and property here, but FoodCollectionModel's row mapping and
        /// its AddFood and UpdateFood calls do not use it.
        /// </summary>
        [Bindable(true)]
        public double? A_Vite
        {
            get
            {
                return this._a_vite;
            }
            set
            {
                SetPropertyValue<double?>("A_Vite", ref this._a_vite, value);
            }
        }

        /// <summary>
        /// The mineral properties from Ca to Mn follow the same pattern as the vitamins above.
        /// </summary>
        [Bindable(true)]
        public double? Ca
        {
            get
            {
                return this._ca;
            }
            set
            {
                SetPropertyValue<double?>("Ca", ref this._ca, value);
            }
        }

        [Bindable(true)]
        public double? P
        {
            get
            {
                return this._p;
            }
            set
            {
                SetPropertyValue<double?>("P", ref this._p, value);
            }
        }

        [Bindable(true)]
        public double? K
        {
            get
            {
                return this._k;
            }
            set
            {
                SetPropertyValue<double?>("K", ref this._k, value);
            }
        }

        [Bindable(true)]
        public double? Na
        {
            get
            {
                return this._na;
            }
            set
            {
                SetPropertyValue<double?>("Na", ref this._na, value);
            }
        }

        [Bindable(true)]
        public double? Mg
        {
            get
            {
                return this._mg;
            }
            set
            {
                SetPropertyValue<double?>("Mg", ref this._mg, value);
            }
        }

        [Bindable(true)]
        public double? Fe
        {
            get
            {
                return this._fe;
            }
            set
            {
                SetPropertyValue<double?>("Fe", ref this._fe, value);
            }
        }

        [Bindable(true)]
        public double? Zn
        {
            get
            {
                return this._zn;
            }
            set
            {
                SetPropertyValue<double?>("Zn", ref this._zn, value);
            }
        }

        [Bindable(true)]
        public double? Se
        {
            get
            {
                return this._se;
            }
            set
            {
                SetPropertyValue<double?>("Se", ref this._se, value);
            }
        }

        [Bindable(true)]
        public double? Cu
        {
            get
            {
                return this._cu;
            }
            set
            {
                SetPropertyValue<double?>("Cu", ref this._cu, value);
            }
        }

        [Bindable(true)]
        public double? Mn
        {
            get
            {
                return this._mn;
            }
            set
            {
                SetPropertyValue<double?>("Mn", ref this._mn, value);
            }
        }

        /// <summary>
        /// Copies all 27 values from source; a null source throws NullReferenceException on the
        /// first read. It is virtual so derived models can extend the copy.
        /// </summary>
        public virtual void CopyFrom(FoodNutrientModel source)
        {
            // Assigning through the properties rather than the fields sends every value through
            // SetPropertyValue, so the copy gets the same handling as a normal set.
            this.Water = source.Water;
            this.Energy = source.Energy;
            this.Energy_KJ = source.Energy_KJ;
            this.Protein = source.Protein;
            this.Fat = source.Fat;
            this.Carbohydra = source.Carbohydra;
            this.Fiber = source.Fiber;
            this.Cholesterol = source.Cholesterol;
            this.Ash = source.Ash;
            this.Vita = source.Vita;
            this.Carotene = source.Carotene;
            this.Thiamin = source.Thiamin;
            this.Riboflavin = source.Riboflavin;
            this.Niacin = source.Niacin;
            this.Vitc = source.Vitc;
            this.Vite = source.Vite;
            this.A_Vite = source.A_Vite;
            this.Ca = source.Ca;
            this.P = source.P;
            this.K = source.K;
            this.Na = source.Na;
            this.Mg = source.Mg;
            this.Fe = source.Fe;
            this.Zn = source.Zn;
            this.Se = source.Se;
            this.Cu = source.Cu;
            // When a nutrient property is added, it must also be copied here, or copies will
            // silently keep their old value for it.
            this.Mn = source.Mn;
        }
    }
}
