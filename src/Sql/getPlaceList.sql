SELECT {{ placeSelectColumnsSql }},
       CASE WHEN p.entitlementmsaid IN ({{ entitlementsSql }}) THEN '1' ELSE '0' END AS isEntitled
FROM {{ placeFromTablesSql }}
WHERE 1 = 1
{% if mapViewPortPolygonAsString %}
  AND ST_Intersects(ST_SetSRID(ST_MakePoint(p.lng, p.lat), 4326), ST_GeomFromText(@mapViewPortPolygonAsString, 4326))
{% endif %}
{% if customPolygonAsString %}
  AND ST_Intersects(ST_SetSRID(ST_MakePoint(p.lng, p.lat), 4326), ST_GeomFromText(@customPolygonAsString, 4326))
{% endif %}
{% if sectorIds %}
  AND p.sectorid = ANY(@sectorIds)
{% endif %}
{% if SizeType == "Unit" %}
{% if SizeUnitLow %}  AND p.sizeunit >= @SizeUnitLow::numeric{% endif %}
{% if SizeUnitHigh %}  AND p.sizeunit <= @SizeUnitHigh::numeric{% endif %}
{% else %}
{% if SizeSqftLow %}  AND p.sizesqft >= @SizeSqftLow::numeric{% endif %}
{% if SizeSqftHigh %}  AND p.sizesqft <= @SizeSqftHigh::numeric{% endif %}
{% endif %}
{% if YearBuiltLow %}  AND p.yearbuilt >= @YearBuiltLow::numeric{% endif %}
{% if YearBuiltHigh %}  AND p.yearbuilt <= @YearBuiltHigh::numeric{% endif %}
{% if RentPsfLow %}  AND p.rentpsf >= @RentPsfLow::numeric{% endif %}
{% if RentPsfHigh %}  AND p.rentpsf <= @RentPsfHigh::numeric{% endif %}
{% if RentPerUnitLow %}  AND p.rentperunit >= @RentPerUnitLow::numeric{% endif %}
{% if RentPerUnitHigh %}  AND p.rentperunit <= @RentPerUnitHigh::numeric{% endif %}
{% if SalePriceLow %}  AND p.saleprice >= @SalePriceLow::numeric{% endif %}
{% if SalePriceHigh %}  AND p.saleprice <= @SalePriceHigh::numeric{% endif %}
{% if SaleDateJulianLow %}  AND p.saledatejulian >= @SaleDateJulianLow::int{% endif %}
{% if SaleDateJulianHigh %}  AND p.saledatejulian <= @SaleDateJulianHigh::int{% endif %}
{% if Contacts %}
  AND concat_ws(' ', p.owner, p.managementcompany, p.developer, p.buyer, p.seller, p.buyerbroker, p.sellerbroker) ILIKE '%' || @Contacts || '%'
{% endif %}
-- The place picked from a suggestion, then places of its sector, come first, so the record limit keeps them.
ORDER BY {% if PlaceId %}(p.id = @PlaceId) DESC, {% endif %}{% if PreferredSectorId %}(p.sectorid = @PreferredSectorId) DESC, {% endif %}p.id
LIMIT @maxRecords::int
