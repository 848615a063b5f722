/*
 * Collects everything one place detail view shows: the place record, earlier sales, a set of
 * charts, unit mix, amenities, market text, affordable-housing data and an executive briefing. The
 * constructor fills every collection and child object, so the Has* properties can read counts and
 * fields without null checks. Those properties decide which blocks have content. Sections combines
 * them into an ordered tree of navigation entries for the view. PlaceDetailSection is the node
 * type of that tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WeldeVik.Models.Sale;
using WeldeVik.Models.UnitMix;
using WeldeVik.Models.ChartDataTable;
using WeldeVik.Models.ExecutiveBriefing;

namespace WeldeVik.Models.Place
{
    public class PlaceDetailDto
    {
        /// <summary>
        /// Everything is set up except PreflightMarketMonitor and HasPreflightDashboard. Because of
        /// this, a fresh instance reports no content in any block, and every Has* getter that
        /// touches a list or Place can run without throwing.
        /// </summary>
        public PlaceDetailDto()
        {
            Place = new PlaceDto();
            PreviousSales = new List<SaleDto>();
            
            // Each chart has three parts: a title, a table form and a list of series. Every chart
            // starts out with "", an empty table and an empty list.
            AskingRentChartTitle = "";
            AskingRentChartDataTable = new ChartDataTableDto();
            // The series are dynamic, so their shape is checked only at runtime. The getter for
            // HasCapRateTrendChartData relies on this.
            AskingRentChartData = new List<dynamic>();
            
            InventoryChartTitle = "";
            InventoryChartDataTable = new ChartDataTableDto();
            InventoryChartData = new List<dynamic>();
            VacancyRateChartTitle = "";
            VacancyRateChartDataTable = new ChartDataTableDto();
            VacancyRateChartData = new List<dynamic>();

            RentAndVacancyTrendChartTitle = "";
            RentAndVacancyTrendChartDataTable = new ChartDataTableDto();
            RentAndVacancyTrendChartData = new List<dynamic>();

            CapRateTrendChartTitle = "";
            CapRateTrendChartDataTable = new ChartDataTableDto();
            CapRateTrendChartData = new List<dynamic>();
            SalesTransactionTrendChartTitle = "";
            SalesTransactionTrendChartDataTable = new ChartDataTableDto();
            SalesTransactionTrendChartData = new List<dynamic>();
            SalePriceTrendChartTitle = "";
            SalePriceTrendChartDataTable = new ChartDataTableDto();
            SalePriceTrendChartData = new List<dynamic>();

            TaxHistoryChartTitle = "";
            TaxHistoryChartDataTable = new ChartDataTableDto();
            TaxHistoryChartData = new List<dynamic>();

            UnitMix = new List<UnitMixDto>();
            UnitMixMetaData = new UnitMixMetaDataDto();
            Amenities = new List<AmenityDto>();

            MarketContext = "";
            // AffPlace is created even for places outside the "Aff" sector. Whether it is shown is
            // decided by HasAffPlace, not by whether it is null.
            AffPlace = new AffPlaceDto();
            ExecutiveBriefing = new ExecutiveBriefingDto();
        }
        
        public PlaceDto Place { get; set; }
        public List<SaleDto> PreviousSales { get; set; }

        public string AskingRentChartTitle { get; set; }
        public ChartDataTableDto AskingRentChartDataTable { get; set; }
        public List<dynamic> AskingRentChartData { get; set; }
        public string InventoryChartTitle { get; set; }
        public ChartDataTableDto InventoryChartDataTable { get; set; }
        public List<dynamic> InventoryChartData { get; set; }
        public string VacancyRateChartTitle { get; set; }
        public ChartDataTableDto VacancyRateChartDataTable { get; set; }
        public List<dynamic> VacancyRateChartData { get; set; }

        public string RentAndVacancyTrendChartTitle { get; set; }
        public ChartDataTableDto RentAndVacancyTrendChartDataTable { get; set; }
        public List<dynamic> RentAndVacancyTrendChartData { get; set; }
        public string CapRateTrendChartTitle { get; set; }
        public ChartDataTableDto CapRateTrendChartDataTable { get; set; }
        public List<dynamic> CapRateTrendChartData { get; set; }
        public string SalesTransactionTrendChartTitle { get; set; }
        public ChartDataTableDto SalesTransactionTrendChartDataTable { get; set; }
        public List<dynamic> SalesTransactionTrendChartData { get; set; }
        public string SalePriceTrendChartTitle { get; set; }
        public ChartDataTableDto SalePriceTrendChartDataTable { get; set; }
        public List<dynamic> SalePriceTrendChartData { get; set; }

        public string TaxHistoryChartTitle { get; set; }
        public ChartDataTableDto TaxHistoryChartDataTable { get; set; }
        public List<dynamic> TaxHistoryChartData { get; set; }

        public List<UnitMixDto> UnitMix { get; set; }
        public UnitMixMetaDataDto UnitMixMetaData { get; set; }
        public List<AmenityDto> Amenities { get; set; }

        public string MarketContext { get; set; }
        public AffPlaceDto AffPlace { get; set; }
        
        /// <summary>
        /// Plain flag with no backing logic, false by default. It only controls whether the
        /// Preflight entry is added in Sections.
        /// </summary>
        public bool HasPreflightDashboard { get; set; }
        /// <summary>
        /// The constructor does not create this, so it stays null until it is assigned. That keeps
        /// HasPreflightMarketMonitor false.
        /// </summary>
        public PreflightMarketMonitorDto PreflightMarketMonitor { get; set; }

        public bool HasAttributesAndStructurals
        {
            get
            {
                // This is the same condition Sections uses to add the Overview entry.
                return Place.IsEntitled;
            }
        }

        public bool HasPreflightMarketMonitor
        {
            get
            {
                return PreflightMarketMonitor != null;
            }
        }

        public bool HasCurrentPerformance
        {
            get
            {
                // True as soon as any one of the three fields holds text. Both null and "" count
                // as absent, so a place with only Vacancy set still returns true.
                return !string.IsNullOrEmpty(Place.RentPerUnit) ||
                       !string.IsNullOrEmpty(Place.RentPsf) ||
                       !string.IsNullOrEmpty(Place.Vacancy);
            }
        }

        public bool HasPropertyContacts
        {
            get
            {
                return !string.IsNullOrEmpty(Place.Owner) ||
                       !string.IsNullOrEmpty(Place.ManagementCompany) ||
                       !string.IsNullOrEmpty(Place.ManagementCompanyPhone) ||
                       !string.IsNullOrEmpty(Place.Developer) ||
                       !string.IsNullOrEmpty(Place.DeveloperPhone) ||
                       !string.IsNullOrEmpty(Place.Website);
            }
        }

        public bool HasMostRecentSale
        {
            get
            {
                return !string.IsNullOrEmpty(Place.SalePrice) ||
                       !string.IsNullOrEmpty(Place.SaleDateJulian) ||
                       !string.IsNullOrEmpty(Place.Buyer) ||
                       !string.IsNullOrEmpty(Place.Seller);
            }
        }

        public bool HasValuationAndTaxes
        {
            get
            {
                // Only the year fields are checked. Other valuation or tax values do not make this
                // true on their own.
                return !string.IsNullOrEmpty(Place.AssessedYear) || !string.IsNullOrEmpty(Place.TaxYear);
            }
        }

        public bool HasAmenities
        {
            get
            {
                // Enumerable.Any throws on a null list. This depends on Amenities keeping the list
                // the constructor gave it.
                return Amenities.Any();
            }
        }

        public bool HasMarketContext
        {
            get
            {
                return !string.IsNullOrEmpty(MarketContext);
            }
        }

        public bool HasAffPlace
        {
            get
            {
                // An exact, case-sensitive string match. "aff" or a null SectorId both give false.
                return Place.SectorId == "Aff";
            }
        }

        public bool HasUnitMix
        {
            get
            {
                return UnitMix.Count > 0;
            }
        }

        public bool HasRentAndVacancyTrendChartData
        {
            get
            {
                return RentAndVacancyTrendChartData.Count > 0;
            }
        }

        public bool HasCapRateTrendChartData
        {
            get
            {
                // The first series is read through dynamic binding, so it must have a data member
                // that exposes Count. For example, one series whose data is empty gives false. The
                // && stops an empty outer list from being indexed at [0].
                return CapRateTrendChartData.Count > 0 && CapRateTrendChartData[0].data.Count > 0;
            }
        }

        public bool HasSalesTransactionTrendChartData
        {
            get
            {
                return SalesTransactionTrendChartData.Count > 0;
            }
        }

        public bool HasSalePriceTrendChartData
        {
            get
            {
                return SalePriceTrendChartData.Count > 0;
            }
        }

        public bool HasValuationTrendChartData
        {
            get
            {
                // True if any one of the three valuation charts has series. Together with
                // HasTaxHistoryTableData it decides the Valuation entry.
                return HasCapRateTrendChartData || HasSalesTransactionTrendChartData || HasSalePriceTrendChartData;
            }
        }

        public bool HasMetroSubmarketTrendChartData
        {
            get
            {
                // Any one of the three metro or submarket charts is enough. The counts are taken
                // directly from the three lists.
                return (AskingRentChartData.Count > 0 || InventoryChartData.Count > 0 || VacancyRateChartData.Count > 0);
            }
        }

        public bool HasTaxHistoryTableData
        {
            get
            {
                // Unlike the other chart checks, this one looks at the table rows, not the series
                // list.
                return TaxHistoryChartDataTable.Rows.Count > 0;
            }
        }

        public bool HasExecutiveBriefing 
        { 
            get 
            {
                // The null-conditional chain gives false if ExecutiveBriefing, Story or Section is
                // null. The && stops Count from being read on a null list.
                return ExecutiveBriefing?.Story?.Section != null && ExecutiveBriefing.Story.Section.Count > 0;
            }
        }

        /// <summary>
        /// A new list is built on every read, so changes to the DTO show up on the next access.
        /// Entries are always added in a fixed order: Preflight, Overview, Sale History, Leasing
        /// Activity, Valuation, Metro/Submarket. Each one appears only when its condition holds.
        /// </summary>
        public List<PlaceDetailSection> Sections
        {
            get
            {
                var sections = new List<PlaceDetailSection>();
                
                if (HasPreflightDashboard)
                {
                    sections.Add(new PlaceDetailSection
                    {
                           Checked = true
                         , Id = "#preflight"
                         , Label = "Preflight"
                    });
                }
               
                if (Place.IsEntitled)
                {
                    sections.Add(new PlaceDetailSection
                    {
                           Checked = true
                         , Id = "#overview"
                         , Label = "Overview"
                    });
                }

                if (PreviousSales.Count > 0)
                {
                    var saleHistorySection = new PlaceDetailSection
                    {
                           Checked = true
                         , Id = "#sale-history"
                         , Label = "Sale History"
                    };
                    // With one earlier sale the Sale History entry has no children. With two or
                    // more it gets a pair of radio options, and Most Recent Sale is checked first.
                    // For example, three sales give Sale History with two radio children.
                    if (PreviousSales.Count > 1) {
                        saleHistorySection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true
                            , Id = "#most-recent-sale"
                            , Label = "Most Recent Sale"
                            , Type = "radio"
                        });
                        saleHistorySection.Sections.Add(new PlaceDetailSection
                        {
                              Checked = false
                            , Id = "#all-sales"
                            , Label = "All Sales"
                            , Type = "radio"
                        });
                    }

                    sections.Add(saleHistorySection);
                }

                // This matches HasUnitMix || HasRentAndVacancyTrendChartData, but reads the counts
                // directly.
                if (UnitMix.Count > 0 || RentAndVacancyTrendChartData.Count > 0)
                {
                    sections.Add(new PlaceDetailSection
                    {
                        Checked = true
                        , Id = "#leasing-activity"
                        , Label = "Leasing Activity"
                    });
                }

                if (HasValuationTrendChartData || HasTaxHistoryTableData)
                {
                    sections.Add(new PlaceDetailSection
                    {
                        Checked = true
                        , Id = "#valuation"
                        , Label = "Valuation"
                    });
                }

                // The parent is added when either child condition holds. The children are then
                // added one by one, Executive Briefing before Trend Charts, so the parent always
                // has at least one child.
                if (HasMetroSubmarketTrendChartData || HasExecutiveBriefing)
                {
                    var metroSubmarketSection = new PlaceDetailSection
                    {
                        Checked = true
                        , Id = "#metro-submarket"
                        , Label = "Metro/Submarket"
                    };
                    if (HasExecutiveBriefing)
                    {
                        metroSubmarketSection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true
                            , Id = "#executive-briefing"
                            , Label = "Executive Briefing"
                        });
                    }
                    if (HasMetroSubmarketTrendChartData)
                    {
                        metroSubmarketSection.Sections.Add(new PlaceDetailSection
                        {
                            Checked = true
                            , Id = "#trend-charts"
                            , Label = "Trend Charts"
                        });
                    }

                    sections.Add(metroSubmarketSection);
                }

                return sections;
            }
        }

        /// <summary>
        /// The constructor sets this. If it is later set to null, HasExecutiveBriefing stays false
        /// and does not throw.
        /// </summary>
        public ExecutiveBriefingDto ExecutiveBriefing { get; set; }
    }

    /// <summary>
    /// A node in the navigation tree. Id is the anchor target, Checked is the initial state, and
    /// Sections holds any child entries.
    /// </summary>
    public class PlaceDetailSection
    {
        public PlaceDetailSection()
        {
            // New entries are checkboxes unless a caller sets Type, as Sections does with "radio"
            // for the two sale-history choices.
            Type = "checkbox";
            Sections = new List<PlaceDetailSection>();
        }

        public string Id { get; set; }
        public string Label { get; set; }
        public bool Checked { get; set; }
        public string Type { get; set; }
        public List<PlaceDetailSection> Sections { get; set; }
    }
}
