-- Demo rows standing in for the property database's content: two metros (Austin entitled to demo company 1,
-- Dallas not), their submarkets, counties, zips and places, with every detail section for place 1001.
INSERT INTO sector (id, sectordesc, sortorder) VALUES
    ('Apt', 'Apartment', 1),
    ('Off', 'Office', 2),
    ('Ret', 'Retail', 3),
    ('Ind', 'Industrial', 4),
    ('Aff', 'Affordable Housing', 5),
    ('Sto', 'Self Storage', 6),
    ('Snr', 'Seniors Housing', 7);

INSERT INTO msa (id, name, shape) VALUES
    ('12420', 'Austin', ST_Multi(ST_MakeEnvelope(-98.0, 30.0, -97.5, 30.6, 4326))),
    ('19100', 'Dallas', ST_Multi(ST_MakeEnvelope(-97.2, 32.5, -96.5, 33.1, 4326)));

INSERT INTO submarket (id, msaid, name, shape, briefing) VALUES
    ('AUS-DT', '12420', 'Downtown', ST_Multi(ST_MakeEnvelope(-97.76, 30.25, -97.72, 30.29, 4326)),
     '{"Lastupdate":"2026-10-01","Publicationfrequency":"Quarterly","Sector":"Apartment","Subid":1,"Msa":"Austin",'
     '"Story":{"Section":[{"Title":"Supply","Para":"Deliveries slowed after a record year of completions."},'
     '{"Title":"Demand","Para":"Absorption stayed ahead of new supply for the third quarter in a row."}]},'
     '"Highlights":{"Vac":{"Title":"Vacancy","Bullets":{"Bullet":["Vacancy fell 40 basis points"]}},'
     '"Rent":{"Title":"Rent","Bullets":{"Bullet":["Asking rent rose 2.1%"]}}}}'),
    ('AUS-N', '12420', 'North', ST_Multi(ST_MakeEnvelope(-97.76, 30.34, -97.64, 30.45, 4326)), NULL),
    ('DAL-UP', '19100', 'Uptown', ST_Multi(ST_MakeEnvelope(-96.82, 32.78, -96.78, 32.82, 4326)), NULL);

INSERT INTO county (fips, name, state, statefips, shape) VALUES
    ('48453', 'Travis', 'TX', '48', ST_Multi(ST_MakeEnvelope(-98.2, 30.0, -97.4, 30.6, 4326))),
    ('48113', 'Dallas', 'TX', '48', ST_Multi(ST_MakeEnvelope(-97.1, 32.5, -96.5, 33.0, 4326)));

INSERT INTO zip (zip, shape) VALUES
    ('78701', ST_Multi(ST_MakeEnvelope(-97.76, 30.26, -97.73, 30.28, 4326))),
    ('78758', ST_Multi(ST_MakeEnvelope(-97.72, 30.36, -97.68, 30.40, 4326))),
    ('75201', ST_Multi(ST_MakeEnvelope(-96.81, 32.78, -96.79, 32.80, 4326)));

INSERT INTO entitlement (companyid, templateid, msaid) VALUES
    (1, 101, '12420'),
    (1, 102, '12420');

INSERT INTO place (id, rentandvacancychartid, sectorid, msaid, entitlementmsaid, submarketid, countyfips, lat, lng,
                   parcelshape, propertyname, streetaddress, city, state, zip, parcelnumber, yearbuilt, yearrenovated,
                   floors, buildings, sizesqft, sizeunit, sizelotsqft, sizelotacre, buildingclass, propertytype,
                   propertytypeid, taxyear, taxamount, saleprice, salepriceperunit, vacancy, rentpsf, rentperunit,
                   effrentpsf, effrentperunit, saledatejulian, owner, zoning, managementcompany, managementcompanyphone,
                   developer, developerphone, website, caprate, metrocaprate, assessedyear, assessedvalue, buyer,
                   buyerphone, seller, sellerphone, constructionstatus, screcordtype, buyersellerrelationship,
                   isopportunityzone, marketvacancy, marketrent, submarketvacancy, submarketrent, imageheading,
                   imagepitch, imagefov, imagelatitude, imagelongitude)
VALUES
    ('1001', 'RV1001', 'Apt', '12420', '12420', 'AUS-DT', '48453', 30.268, -97.745,
     ST_Multi(ST_MakeEnvelope(-97.7455, 30.2675, -97.7445, 30.2685, 4326)), 'Congress Lofts', '100 Congress Ave', 'Austin', 'TX', '78701', '0101-01', 1998, 2015,
     12, 1, 240000, 220, 43560, 1.0, 'A', 'Mid/High-Rise', 'MHR',
     2024, 612000, 48500000, 220454, 0.052, 2.35, 1875,
     2.28, 1820, 2460476, 'Congress Owner LLC', 'CBD', 'Lone Star Management', '512-555-0101',
     'Capitol Builders', '512-555-0102', 'congresslofts.example', 0.051, 0.055, 2024, 45100000, 'Congress Owner LLC',
     '512-555-0103', 'Hill Country Partners', '512-555-0104', 'Existing', 'S', 'Arms Length',
     1, 0.061, 1690, 0.058, 1810, 90,
     0, 80, 30.2679, -97.7452),
    ('1002', NULL, 'Off', '12420', '12420', 'AUS-DT', '48453', 30.270, -97.740,
     ST_Multi(ST_MakeEnvelope(-97.7405, 30.2695, -97.7395, 30.2705, 4326)), 'Lavaca Tower', '200 Lavaca St', 'Austin', 'TX', '78701', '0101-02', 2008, NULL,
     20, 1, 410000, NULL, 30000, 0.69, 'A', 'CBD Office', 'CBD',
     2024, 1150000, NULL, NULL, 0.148, 48.5, NULL,
     46.0, NULL, NULL, 'Lavaca Holdings', 'CBD', 'Metro Office Services', NULL,
     'Capitol Builders', '512-555-0202', NULL, NULL, 0.068, 2024, 152000000, NULL,
     NULL, NULL, NULL, 'Existing', NULL, NULL,
     0, 0.172, 44.2, 0.16, 47.1, NULL,
     NULL, NULL, NULL, NULL),
    ('1003', NULL, 'Aff', '12420', '12420', 'AUS-N', '48453', 30.380, -97.700,
     ST_Multi(ST_MakeEnvelope(-97.7005, 30.3795, -97.6995, 30.3805, 4326)), 'Parmer Commons', '300 Parmer Ln', 'Austin', 'TX', '78758', '0202-03', 2004, NULL,
     3, 6, 150000, 180, 250000, 5.74, 'B', 'Garden', 'GDN',
     2023, 210000, NULL, NULL, 0.031, 1.25, 1150,
     1.22, 1120, NULL, 'Parmer Housing Partners', 'MF-3', 'Capital Affordable Mgmt', '512-555-0301',
     NULL, NULL, NULL, NULL, NULL, 2023, 21000000, NULL,
     NULL, NULL, NULL, 'Existing', NULL, NULL,
     1, 0.061, 1690, 0.055, 1400, NULL,
     NULL, NULL, NULL, NULL),
    ('1004', NULL, 'Ret', '12420', '12420', 'AUS-N', '48453', 30.430, -97.660,
     ST_Multi(ST_MakeEnvelope(-97.6605, 30.4295, -97.6595, 30.4305, 4326)), 'Wells Branch Center', '400 Wells Branch Pkwy', 'Austin', 'TX', '78728', '0202-04', 1989, 2010,
     1, 3, 85000, NULL, 320000, 7.35, 'C', 'Neighborhood Center', 'NBC',
     2023, 98000, 12500000, NULL, 0.082, 21.5, NULL,
     20.1, NULL, 2459355, 'Wells Branch Retail LP', 'GR', NULL, NULL,
     NULL, NULL, NULL, 0.072, 0.068, 2023, 11800000, 'Wells Branch Retail LP',
     NULL, 'North Austin Retail LLC', '512-555-0404', 'Existing', 'S', 'Arms Length',
     0, 0.05, 22.8, 0.07, 21.9, NULL,
     NULL, NULL, NULL, NULL),
    ('2001', NULL, 'Off', '19100', '19100', 'DAL-UP', '48113', 32.790, -96.800,
     ST_Multi(ST_MakeEnvelope(-96.8005, 32.7895, -96.7995, 32.7905, 4326)), 'McKinney Place', '500 McKinney Ave', 'Dallas', 'TX', '75201', '0303-01', 2012, NULL,
     24, 1, 520000, NULL, 52000, 1.19, 'A', 'Urban Office', 'URB',
     2024, 2100000, 210000000, NULL, 0.121, 52.0, NULL,
     49.5, NULL, 2459654, 'Uptown Office Trust', 'PD', 'North Texas Office Mgmt', '214-555-0501',
     'Trinity Developers', NULL, NULL, 0.061, 0.064, 2024, 198000000, 'Uptown Office Trust',
     '214-555-0502', 'McKinney Partners', NULL, 'Existing', 'S', 'Arms Length',
     0, 0.19, 40.1, 0.15, 51.2, NULL,
     NULL, NULL, NULL, NULL),
    ('2002', NULL, 'Ind', '19100', '19100', NULL, '48113', 32.700, -96.900,
     ST_Multi(ST_MakeEnvelope(-96.9005, 32.6995, -96.8995, 32.7005, 4326)), NULL, '600 Industrial Blvd', 'Dallas', 'TX', '75211', '0303-02', 1979, NULL,
     1, 2, 300000, NULL, 900000, 20.66, NULL, 'Warehouse', 'WHS',
     2024, 310000, NULL, NULL, 0.04, 6.1, NULL,
     5.9, NULL, NULL, 'Trinity Logistics', 'IM', NULL, NULL,
     NULL, NULL, NULL, NULL, NULL, 2024, 24000000, NULL,
     NULL, NULL, NULL, 'Existing', NULL, NULL,
     0, 0.06, 6.0, NULL, NULL, NULL,
     NULL, NULL, NULL, NULL);

UPDATE place SET hudids = '800123456', unitdesignations = 'LIHTC 60% AMI', sectioneightstartjulian = 2457024,
                 sectioneightendjulian = 2462867, subsidies = 'Section 8 HAP', waitlist = 'Yes',
                 waitlistlength = '12 months', minincome = 24000, maxincome = 52000, heatsource = 'Electric',
                 sizelihtcunits = 150, sizesection8units = 30
WHERE id = '1003';

INSERT INTO sale (scid, id, saledatejulian, sale_price, vacancy_at_time_of_sale, cmnts_financing_detail,
                  cmnts_sale_detail, price_per_unit_of_measure, unitofmeasure, pricepersqft, priceperunit,
                  buyersellerrelationship, deed_reference, docnumber, goingincaprate, pct_interest_purchased, story,
                  screcordtype, nrasf, nraunit, potentialrevenue, vacancyloss, effectrentrev, totalexpenses,
                  netoperatingincome, grossrevenue, vacancyrate)
VALUES
    ('S1001A', '1001', 2460476, 48500000, 0.05, 'Agency loan of $31,000,000 at 5.6%', 'Sold fully stabilized',
     220454, 'Per Unit', 202.08, 220454, 'Arms Length', 'Doc 2024-0614', '2024-061401', 0.051, 100,
     'Rents in Downtown grew 2% in the year before the sale.', 'S', 240000, 220, 4950000, 257400, 4692600,
     2218000, 2474600, 4692600, 0.052),
    ('S1001B', '1001', 2458697, 39000000, 0.07, NULL, 'Sold during lease-up',
     177273, 'Per Unit', 162.5, 177273, 'Arms Length', 'Doc 2019-0801', '2019-080101', NULL, 100,
     NULL, 'S', 240000, 220, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    ('S1004A', '1004', 2459355, 12500000, 0.08, NULL, NULL,
     147.06, 'Per SF', 147.06, NULL, 'Arms Length', NULL, NULL, 0.072, 100,
     NULL, 'S', 85000, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL),
    ('S2001A', '2001', 2459654, 210000000, 0.12, NULL, NULL,
     403.85, 'Per SF', 403.85, NULL, 'Arms Length', NULL, NULL, 0.061, 100,
     NULL, 'S', 520000, NULL, NULL, NULL, NULL, NULL, NULL, NULL, NULL);

INSERT INTO sale_contact (sc_id, name, location, type, phone) VALUES
    ('S1001A', 'Congress Owner LLC', 'Austin, TX', 'Buyer', '512-555-0103'),
    ('S1001A', 'Hill Country Partners', 'Dallas, TX', 'Seller', '512-555-0104'),
    ('S1001A', 'Capital Brokerage', 'Austin, TX', 'Buyer Broker', '512-555-0105');

INSERT INTO sale_tenant (scid, name, tenant_size) VALUES
    ('S1001A', 'Corner Coffee', 2400),
    ('S1001A', 'Lofts Fitness', 5200);

INSERT INTO unit_mix (id, sorder, label, units, avgsf, lowrent, highrent, avgrent, effrentpsf, avgrentpsf) VALUES
    ('1001', 1, 'Studio', 40, 550, 1350, 1550, 1450, 2.55, 2.64),
    ('1001', 2, '1 Bed', 120, 760, 1650, 1950, 1800, 2.31, 2.37),
    ('1001', 3, '2 Bed', 60, 1150, 2300, 2700, 2500, 2.12, 2.17),
    ('1003', 1, '1 Bed', 80, 700, NULL, NULL, 980, 1.37, 1.40),
    ('1003', 2, '2 Bed', 100, 950, NULL, NULL, 1290, 1.33, 1.36);

INSERT INTO amenity (id, amenities, amenitiesdescription) VALUES
    ('1001', 'Pool', 'Rooftop pool'),
    ('1001', 'Fitness', 'Fitness center'),
    ('1001', 'Parking', 'Structured parking');

INSERT INTO market_context (id, story) VALUES
    ('1001', 'Congress Lofts sits two blocks from the Capitol in the densest rental area of the metro.');

INSERT INTO preflight_market_monitor VALUES
    ('AUS-DT', 212, 48, 14, 23, 5, 2, 71.4, 0.89, 0.9, 0.86, 0.021, 40, 0.81, '2026 Q3', 0.058, 77, 0.64, '2026 Q3',
     0.034, 120, 0.43, '2026 Q3', 0.042, 64, 0.7, '2026 Q3', 0.047, 35, 0.84, '2026 Q3');

INSERT INTO market_trend (areaid, sortorder, displayname, year, marketrentpctchange, inventorypctchange, vacpercent)
SELECT 'AUS-DT', s.sortorder, s.displayname, y.year, s.rent + (y.year - 2023) * 0.002, s.inventory,
       s.vacancy - (y.year - 2023) * 0.001
FROM (VALUES (1, 'Downtown', 0.021, 0.018, 0.058), (2, 'Austin', 0.018, 0.024, 0.061),
             (3, 'United States', 0.015, 0.011, 0.055)) AS s (sortorder, displayname, rent, inventory, vacancy)
CROSS JOIN generate_series(2021, 2027) AS y (year);

INSERT INTO rent_vacancy_trend (chartid, year, msaname, subname, regionname, proprent, subrent, msarent, regionrent,
                                propvac, subvac, msavac, regionvac)
SELECT 'RV1001', y.year, 'Austin', 'Downtown', 'South', 1700 + (y.year - 2021) * 45, 1650 + (y.year - 2021) * 40,
       1500 + (y.year - 2021) * 35, 1400 + (y.year - 2021) * 30, 0.06 - (y.year - 2021) * 0.002,
       0.062 - (y.year - 2021) * 0.001, 0.065, 0.07
FROM generate_series(2021, 2026) AS y (year);

INSERT INTO sale_price_trend (msaid, year, volume, numtransactions, caprate, isforecast) VALUES
    ('12420', 2021, 4200000000, 310, 0.045, 0),
    ('12420', 2022, 5100000000, 352, 0.047, 0),
    ('12420', 2023, 3300000000, 221, 0.052, 0),
    ('12420', 2024, 3600000000, 240, 0.053, 0),
    ('12420', 2025, 3900000000, 255, 0.052, 1),
    ('12420', 2026, 4100000000, 262, 0.051, 1);

INSERT INTO tax_history (id, year, tax, taxchange, assesedvalue, assesedvaluechange, appraisedvalue, appraisedvaluechange) VALUES
    ('1001', 2022, 560000, NULL, 41000000, NULL, 43000000, NULL),
    ('1001', 2023, 590000, 0.054, 43200000, 0.054, 45500000, 0.058),
    ('1001', 2024, 612000, 0.037, 45100000, 0.044, 47200000, 0.037);
