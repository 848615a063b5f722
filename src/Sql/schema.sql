-- Schema of the property database, PostgreSQL 15 with PostGIS. Shapes are WGS 84 (SRID 4326).
-- Column names follow the names the program reads from each row.
CREATE EXTENSION IF NOT EXISTS postgis;

CREATE TABLE sector (
    id text PRIMARY KEY,
    sectordesc text NOT NULL,
    sortorder int NOT NULL DEFAULT 0
);

CREATE TABLE msa (
    id text PRIMARY KEY,
    name text NOT NULL,
    shape geometry(MultiPolygon, 4326)
);

-- briefing: the executive briefing of the submarket as JSON (ExecutiveBriefingDto).
CREATE TABLE submarket (
    id text PRIMARY KEY,
    msaid text NOT NULL REFERENCES msa (id),
    name text NOT NULL,
    shape geometry(MultiPolygon, 4326),
    briefing text
);

CREATE TABLE county (
    fips text PRIMARY KEY,
    name text NOT NULL,
    state text NOT NULL,
    statefips text NOT NULL,
    shape geometry(MultiPolygon, 4326)
);

CREATE TABLE zip (
    zip text PRIMARY KEY,
    shape geometry(MultiPolygon, 4326) NOT NULL
);

-- The metros a company may see in full for a report template.
CREATE TABLE entitlement (
    companyid int NOT NULL,
    templateid int NOT NULL,
    msaid text NOT NULL REFERENCES msa (id),
    PRIMARY KEY (companyid, templateid, msaid)
);

CREATE TABLE place (
    id text PRIMARY KEY,
    rentandvacancychartid text,
    sectorid text NOT NULL REFERENCES sector (id),
    msaid text REFERENCES msa (id),
    entitlementmsaid text,
    submarketid text REFERENCES submarket (id),
    countyfips text REFERENCES county (fips),
    lat double precision,
    lng double precision,
    parcelshape geometry(MultiPolygon, 4326),
    propertyname text,
    streetaddress text,
    city text,
    state text,
    zip text,
    parcelnumber text,
    yearbuilt numeric,
    yearrenovated numeric,
    floors numeric,
    buildings numeric,
    sizesqft numeric,
    anchorsize numeric,
    nonanchorsize numeric,
    sizeunit numeric,
    sizebed numeric,
    sizeroom numeric,
    sizeclimatecontrolled numeric,
    sizenonclimatecontrolled numeric,
    sizervboatparking numeric,
    sizelihtcunits numeric,
    sizemarketrateunits numeric,
    sizesection8units numeric,
    sizeotherunits numeric,
    sizelotsqft numeric,
    sizelotacre numeric,
    grossleasablearea numeric,
    buildingclass text,
    propertytype text,
    propertytypeid text,
    taxyear numeric,
    taxamount numeric,
    saleprice numeric,
    salepricepsf numeric,
    salepriceperunit numeric,
    vacancy numeric,
    rentpsf numeric,
    rentperunit numeric,
    rentclimatecontrolled numeric,
    rentnonclimatecontrolled numeric,
    effrentpsf numeric,
    effrentperunit numeric,
    saledatejulian int,
    owner text,
    zoning text,
    managementcompany text,
    managementcompanyphone text,
    developer text,
    developerphone text,
    website text,
    caprate numeric,
    metrocaprate numeric,
    assessedyear numeric,
    assessedvalue numeric,
    assessedlandvalue numeric,
    appraisedvalue numeric,
    appraisedlandvalue numeric,
    buyer text,
    buyerphone text,
    seller text,
    sellerphone text,
    buyerbroker text,
    buyerbrokerphone text,
    sellerbroker text,
    sellerbrokerphone text,
    qualityscore numeric,
    rentchange numeric,
    vacancychange numeric,
    prevquarteryear numeric,
    prevquarterquarter numeric,
    constructionstatus text,
    expectedcompletiondatejulian int,
    screcordtype text,
    deedreference text,
    estimatedgoingincaprate numeric,
    pctinterestpurchased numeric,
    primarycaretype text,
    marketvacancy numeric,
    marketrent numeric,
    marketrentchange numeric,
    marketinventorysf numeric,
    marketinventoryunit numeric,
    marketcompletions numeric,
    marketoccupiedstock numeric,
    marketeffrent numeric,
    marketeffrentchange numeric,
    submarketvacancy numeric,
    submarketrent numeric,
    submarketrentchange numeric,
    submarketinventorysf numeric,
    submarketinventoryunit numeric,
    submarketcompletions numeric,
    submarketoccupiedstock numeric,
    submarketeffrent numeric,
    submarketeffrentchange numeric,
    payment_type text,
    taxremaining numeric,
    buyersellerrelationship text,
    loanlender text,
    loanamount numeric,
    loantype text,
    loanterm text,
    bld_imp_cd text,
    loc_inf text,
    sewer text,
    water text,
    ceilingheight numeric,
    numloadingdocks numeric,
    hasdriveindoors text,
    numdriveindoors numeric,
    hasraildoors text,
    numraildoors numeric,
    isopportunityzone int,
    censustract text,
    spaces numeric,
    imageheading double precision,
    imagepitch double precision,
    imagezoom double precision,
    imagefov double precision,
    imagelatitude double precision,
    imagelongitude double precision,
    hudids text,
    unitdesignations text,
    sectioneightstartjulian int,
    sectioneightendjulian int,
    subsidies text,
    waitlist text,
    waitlistlength text,
    minincome numeric,
    maxincome numeric,
    heatsource text
);

CREATE TABLE sale (
    scid text PRIMARY KEY,
    id text NOT NULL REFERENCES place (id),
    saledatejulian int,
    sale_price numeric,
    vacancy_at_time_of_sale numeric,
    cmnts_financing_detail text,
    cmnts_sale_detail text,
    price_per_unit_of_measure numeric,
    unitofmeasure text,
    pricepersqft numeric,
    priceperunit numeric,
    buyersellerrelationship text,
    deed_reference text,
    docnumber text,
    goingincaprate numeric,
    pct_interest_purchased numeric,
    story text,
    screcordtype text,
    nrasf numeric,
    nraunit numeric,
    potentialrevenue numeric,
    vacancyloss numeric,
    effectrentrev numeric,
    totalexpenses numeric,
    totalexpensesft numeric,
    expreimburse numeric,
    expreimburseft numeric,
    freerent numeric,
    freerentft numeric,
    freerentunit numeric,
    creditloss numeric,
    creditlosspct numeric,
    addincome numeric,
    addincomeft numeric,
    addincomeunit numeric,
    grossrevenue numeric,
    capex numeric,
    capexft numeric,
    capexunit numeric,
    netoperatingincome numeric,
    tacaprate numeric,
    rptcaprate numeric,
    vacancyrate numeric,
    totalexpensesratio numeric
);

CREATE TABLE sale_contact (
    sc_id text NOT NULL REFERENCES sale (scid),
    name text,
    location text,
    type text,
    phone text
);

CREATE TABLE sale_tenant (
    scid text NOT NULL REFERENCES sale (scid),
    name text,
    tenant_size numeric
);

CREATE TABLE unit_mix (
    id text NOT NULL REFERENCES place (id),
    sorder int NOT NULL,
    label text,
    units numeric,
    avgsf numeric,
    lowrent numeric,
    highrent numeric,
    avgrent numeric,
    effrentpsf numeric,
    avgrentpsf numeric,
    sizepct numeric,
    increasepct numeric,
    scheduledincrease text
);

CREATE TABLE amenity (
    id text NOT NULL REFERENCES place (id),
    amenities text,
    amenitiesdescription text
);

CREATE TABLE market_context (
    id text PRIMARY KEY REFERENCES place (id),
    story text
);

CREATE TABLE preflight_market_monitor (
    submarketid text PRIMARY KEY REFERENCES submarket (id),
    numsubmarkets int NOT NULL,
    numsubmarketsfenrelor int,
    numsubmarketsmsa int NOT NULL,
    compositescorenationalrank int NOT NULL,
    compositescorezionsrank int,
    compositescoremsarank int NOT NULL,
    compositescore double precision NOT NULL,
    compositescorenationalpercentile double precision NOT NULL,
    compositescorezionspercentile double precision,
    compositescoremsapercentile double precision NOT NULL,
    effectiverentgrowth1year double precision NOT NULL,
    effectiverentgrowth1yearrank int NOT NULL,
    effectiverentgrowth1yearpercentile double precision NOT NULL,
    effectiverentgrowth1yeardatelabel text,
    vacancy double precision NOT NULL,
    vacancyrank int NOT NULL,
    vacancypercentile double precision NOT NULL,
    vacancydatelabel text,
    inventorygrowth2year double precision NOT NULL,
    inventorygrowth2yearrank int NOT NULL,
    inventorygrowth2yearpercentile double precision NOT NULL,
    inventorygrowth2yeardatelabel text,
    valuechangestdev3year double precision NOT NULL,
    valuechangestdev3yearrank int NOT NULL,
    valuechangestdev3yearpercentile double precision NOT NULL,
    valuechangestdev3yeardatelabel text,
    effectiverevenuegrowth2year double precision NOT NULL,
    effectiverevenuegrowth2yearrank int NOT NULL,
    effectiverevenuegrowth2yearpercentile double precision NOT NULL,
    effectiverevenuegrowth2yeardatelabel text
);

-- Metro/submarket trend charts: one series per display name, each over the same years, for a submarket or
-- metro id.
CREATE TABLE market_trend (
    areaid text NOT NULL,
    sortorder int NOT NULL,
    displayname text NOT NULL,
    year int NOT NULL,
    marketrentpctchange numeric,
    inventorypctchange numeric,
    vacpercent numeric
);

CREATE TABLE rent_vacancy_trend (
    chartid text NOT NULL,
    year int NOT NULL,
    msaname text,
    subname text,
    regionname text,
    proprent numeric,
    subrent numeric,
    msarent numeric,
    regionrent numeric,
    propvac numeric,
    subvac numeric,
    msavac numeric,
    regionvac numeric
);

CREATE TABLE sale_price_trend (
    msaid text NOT NULL REFERENCES msa (id),
    year int NOT NULL,
    volume numeric,
    numtransactions int,
    caprate numeric,
    isforecast int NOT NULL
);

CREATE TABLE tax_history (
    id text NOT NULL REFERENCES place (id),
    year int NOT NULL,
    tax numeric,
    taxchange numeric,
    assesedvalue numeric,
    assesedvaluechange numeric,
    appraisedvalue numeric,
    appraisedvaluechange numeric
);

CREATE TABLE customer_defaults (
    customerid int NOT NULL,
    termid text NOT NULL,
    PRIMARY KEY (customerid, termid)
);

CREATE TABLE usage_log (
    id serial PRIMARY KEY,
    customerid int NOT NULL,
    reporttemplateid text,
    ip text,
    propertyids text[] NOT NULL,
    reportformat text,
    usedat timestamptz NOT NULL DEFAULT now()
);
