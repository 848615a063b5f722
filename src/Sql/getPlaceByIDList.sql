SELECT {{ placeSelectColumnsSql }},
       CASE WHEN p.entitlementmsaid IN ({{ entitlementsSql }}) THEN '1' ELSE '0' END AS isEntitled
FROM {{ placeFromTablesSql }}
WHERE p.id = ANY(@Ids)
ORDER BY array_position(@Ids, p.id)
